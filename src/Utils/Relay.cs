/*
 * Threads a value through a chain of calls. Race wraps a starting value, and each Functor call
 * hands the current value to a Party and returns the next Functor. Once a Party returns null,
 * every later Party is skipped.
 */
using System;

namespace Ula.Utils
{
    /// <summary>
    /// Предназначен для передачи значения по цепочке итераторов
    /// </summary>
    class Relay<T>
    {
        public delegate T Party( T s );
        public delegate Functor Functor( Party c );

        public static Functor Race( T baton )
        {
            return ( p ) => Pass( baton, p );
        }

        public static Party ToParty( Action<T> call )
        {
            return ( baton ) => { call( baton ); return baton; };
        }

        private static Functor Pass( T baton, Party p )
        {
            var ret = p( baton );
            if( null == ret )
                return ( p1 ) => Skip( p1 );
            return ( p1 ) => Pass( ret, p1 );
        }

        private static Functor Skip( Party p )
        {
            return ( p1 ) => Skip( p1 );
        }
    }
}
