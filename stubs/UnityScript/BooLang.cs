// Stand-in for the Boo.Lang runtime (Boo.Lang.dll): a plain replacement of the outside library,
// only the members the game calls (decompiled Boo/UnityScript generators and Hash literals).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
    // Boo's generator object: an IEnumerable<T> whose GetEnumerator hands out a fresh GenericGeneratorEnumerator<T>.
    // Virtual rather than abstract, because some decompiled partial subclasses lack the override; calling it then fails loudly.
    public abstract class GenericGenerator<T> : IEnumerable<T>
    {
        public virtual IEnumerator<T> GetEnumerator() =>
            throw new NotSupportedException(GetType().FullName + " does not override GetEnumerator (generator body missing)");

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // Boo's generator state machine: subclasses override MoveNext with a switch on _state and
    // return Yield(nextState, value) / YieldDefault(nextState); Current is the last yielded value.
    public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
    {
        protected T _current;
        protected int _state;

        public T Current => _current;
        object IEnumerator.Current => _current;

        public virtual bool MoveNext() =>
            throw new NotSupportedException(GetType().FullName + " does not override MoveNext (generator body missing)");

        // State 0 is the entry state whose branch (re)initialises the generator's locals.
        public virtual void Reset() { _state = 0; _current = default(T); }

        public virtual void Dispose() { }

        protected bool Yield(int state, T value) { _state = state; _current = value; return true; }

        protected bool YieldDefault(int state) { _state = state; _current = default(T); return true; }
    }

    // Boo's hash literal type: a Hashtable, so it fills through collection initializers { { "key", value } }.
    public class Hash : Hashtable
    {
        public Hash() { }
    }
}
