// Stand-in for the Boo.Lang.Runtime part of the Boo.Lang runtime: a plain replacement of the outside library,
// only the members the game calls (string concatenation emitted by the UnityScript compiler).
namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) => string.Concat(lhs, rhs);

        public static string op_Addition(string lhs, object rhs) => string.Concat(lhs, rhs?.ToString());
    }
}
