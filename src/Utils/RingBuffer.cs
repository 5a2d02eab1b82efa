/*
 * A fixed-size circular buffer exposed as an IList<T>. head marks the oldest slot, and count grows
 * up to the capacity, after which each Add overwrites the oldest item and moves head on. Only Add
 * and Clear change it; setting by index, Insert, Remove and RemoveAt throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ula.Utils
{
    /// <summary>
    /// A list of fixed capacity: Add puts the item last and, when full, drops the oldest. Index 0
    /// is the oldest item.
    /// </summary>
    public class RingBuffer<T> : IList<T>
    {
        private readonly T[] items;
        private int head, count;

        /// <summary>
        /// With a capacity of zero, Add and the indexer divide by zero and throw
        /// DivideByZeroException.
        /// </summary>
        public RingBuffer( int capacity )
        {
            items = new T[ capacity ];
        }

        public int Capacity
        {
            get { return items.Length; }
        }

        public int Count
        {
            get { return count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[ int index ]
        {
            get
            {
                if( index < 0 || index >= count )
                    throw new ArgumentOutOfRangeException( "index" );
                // The index is offset by head and wrapped: with capacity 4 and head 2, index 3
                // reads slot 1.
                return items[ ( head + index ) % items.Length ];
            }
            set { throw new NotSupportedException(); }
        }

        public void Add( T item )
        {
            // When full, head+count wraps onto head, so the oldest item is overwritten and head
            // moves one on. For example, capacity 3 holding a,b,c at head 0: adding d writes slot
            // 0, head becomes 1, and the buffer reads b,c,d.
            items[ ( head + count ) % items.Length ] = item;
            if( count < items.Length )
                count++;
            else
                head = ( head + 1 ) % items.Length;
        }

        public void Clear()
        {
            // Clearing the slots, not just the counters, drops the references to the old items.
            Array.Clear( items, 0, items.Length );
            head = count = 0;
        }

        public void ForEach( Action<T> action )
        {
            foreach( var item in this )
                action( item );
        }

        public int IndexOf( T item )
        {
            for( int i = 0; i < count; i++ )
                if( EqualityComparer<T>.Default.Equals( this[ i ], item ) )
                    return i;
            return -1;
        }

        public bool Contains( T item )
        {
            return IndexOf( item ) >= 0;
        }

        public void CopyTo( T[] array, int arrayIndex )
        {
            // Copies from the oldest item on, with no bounds check of its own; an array too short
            // throws from the array index.
            for( int i = 0; i < count; i++ )
                array[ arrayIndex + i ] = this[ i ];
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Reads through the indexer, so a change made during enumeration is not detected.
            for( int i = 0; i < count; i++ )
                yield return this[ i ];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Insert( int index, T item )
        {
            throw new NotSupportedException();
        }

        public void RemoveAt( int index )
        {
            throw new NotSupportedException();
        }

        public bool Remove( T item )
        {
            throw new NotSupportedException();
        }
    }
}
