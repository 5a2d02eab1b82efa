/*
 * Chains string handlers: Race seeds a value, and each call of the returned Functor runs one Party
 * on the current string and returns a Functor for the next. A null result skips every later Party.
 */
using System;

namespace Ula.Utils
{
    class Relay
    {
        public delegate string Party(string s);
        public delegate Functor Functor(Party c);

        public static Functor Race(string str)
        {
            return p => Pass(str, p);
        }

        public static Party ToParty(Action<string> call)
        {
            // Returning the input unchanged keeps the chain going.
            return str =>
            {
                call(str);
                return str;
            };
        }

        static Functor Pass(string str, Party p)
        {
            var ret = p(str);
            // skips what's left
            if (ret == null) return p1 => Skip(p1);
            // passes new ret to next party
            return p2 => Pass(ret, p2);
        }

        static Functor Skip(Party p)
        {
            return p1 => Skip(p1);
        }
    }
}
