// Stand-in for the UnityScript.Lang runtime (UnityScript.Lang.dll): a plain replacement of the outside library,
// only the members the game calls (the JavaScript-style Array and the length extension).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    // UnityScript's dynamic Array: a growable list of objects, converted from and back to typed built-in arrays.
    public class Array : IEnumerable
    {
        private readonly List<object> items;

        public Array() { items = new List<object>(); }
        private Array(IEnumerable values) { items = new List<object>(); foreach (object v in values) items.Add(v); }

        // Any built-in array (GameObject[], float[], ...) converts, copying its elements; null gives an empty Array.
        public static implicit operator Array(System.Array a) => a == null ? new Array() : new Array((IEnumerable)a);

        public int length
        {
            get => items.Count;
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                if (value < items.Count) items.RemoveRange(value, items.Count - value);
                else while (items.Count < value) items.Add(null);
            }
        }

        public int Push(object value) { items.Add(value); return items.Count; }

        // Typed copy: ToBuiltin(typeof(GameObject)) is a GameObject[], ToBuiltin(typeof(float)) a float[].
        public System.Array ToBuiltin(Type type)
        {
            System.Array result = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++) result.SetValue(Coerce(items[i], type), i);
            return result;
        }

        private static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsPrimitive && value is IConvertible) return Convert.ChangeType(value, type);
            return value;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();

        public override string ToString() => string.Join(",", items);
    }

    public static class Extensions
    {
        public static int get_length(this System.Array a) => a.Length;
    }
}
