using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ula.Utils
{
    /// <summary>
    /// Simplified observable collection from Microsoft .NET
    /// </summary>
    public class ObservableRingBuffer<T> : IObservableCollection<T>
    {
        #region Constructors

        /// <summary>
        /// Older items are dropped by the ring once capacity is reached; see Add for how that is
        /// reported.
        /// </summary>
        public ObservableRingBuffer( int capacity )
        {
            ring = new RingBuffer<T>( capacity );
            monitor = new SimpleMonitor();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        /// <remarks>
        /// The <see cref="INotifyCollectionChanged.CollectionChanged"/> event will raised on the calling thread.
        /// </remarks>
        public void Add( T item )
        {
            // Throws if a change is made from inside a CollectionChanged handler while more than
            // one handler is attached.
            CheckReentrancy();

            ring.Add( item );

            // "Item[]" tells WPF bindings that indexer values may have changed.
            OnPropertyChanged( CountString );
            OnPropertyChanged( IndexerName );
            // While the ring is still filling, a plain Add is enough. Once it is full, the new
            // item pushed an old one out and indexes shifted, so listeners get Reset and re-read
            // everything.
            if( ring.Count < ring.Capacity )
                OnCollectionChanged( NotifyCollectionChangedAction.Add, item, ring.Count - 1 );
            else
                OnCollectionChanged( NotifyCollectionChangedAction.Reset, null );
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        /// <remarks>
        /// The <see cref="INotifyCollectionChanged.CollectionChanged"/> event will raised on the calling thread.
        /// </remarks>
        public void Clear()
        {
            CheckReentrancy();

            ring.Clear();

            OnPropertyChanged( CountString );
            OnPropertyChanged( IndexerName );
            OnCollectionReset();
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Gets the number of elements actually contained in the <see cref="ObservableRingBuffer{T}"/>.
        /// </summary>
        /// <value>The number of elements actually contained in the <see cref="ObservableRingBuffer{T}"/>.</value>
        public int Count
        {
            get { return ring.Count; }
        }

        #endregion Properties

        #region Implementation of ICollection<T>

        /// <summary>
        /// Only Add, Clear, Count, enumeration and the read indexer work; the other list members
        /// throw NotSupportedException.
        /// </summary>
        public bool Contains( T item )
        {
            throw new NotSupportedException();
        }

        public void CopyTo( T[] array, int arrayIndex )
        {
            throw new NotSupportedException();
        }

        public bool IsReadOnly
        {
            get { return ring.IsReadOnly; }
        }

        public bool Remove( T item )
        {
            throw new NotSupportedException();
        }

        #endregion Implementation of ICollection<T>

        #region Implementation of IEnumerable<T>

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.Generic.IEnumerator`1" /> object that can be used to iterates through a collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return ring.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through a collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ring.GetEnumerator();
        }

        #endregion Implementation of IEnumerable<T>

        #region Implementation of IList<T>

        public int IndexOf( T item )
        {
            throw new NotSupportedException();
        }

        public void Insert( int index, T item )
        {
            throw new NotSupportedException();
        }

        public void RemoveAt( int index )
        {
            throw new NotSupportedException();
        }

        public T this[ int index ]
        {
            get { return ring[ index ]; }
            set { throw new NotSupportedException(); }
        }

        #endregion Implementation of IList<T>

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Raises the <see cref="E:CollectionChanged"/> event with the provided arguments.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected virtual void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
        {
            // Change methods called by a handler during this event hit CheckReentrancy while the
            // monitor is busy.
            if( CollectionChanged != null )
                using( BlockReentrancy() )
                    CollectionChanged( this, e );
        }

        /// <summary>
        /// Helper to raise CollectionChanged event to any listeners
        /// </summary>
        private void OnCollectionChanged( NotifyCollectionChangedAction action, object item )
        {
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( action, item ) );
        }

        private void OnCollectionChanged( NotifyCollectionChangedAction action, object item, int index )
        {
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( action, item, index ) );
        }

        /// <summary>
        /// Helper to raise CollectionChanged event to any listeners
        /// </summary>
        private void OnCollectionReset()
        {
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }

        #endregion Methods

        #region Members

        private const string CountString = "Count";
        private const string IndexerName = "Item[]";
        readonly SimpleMonitor monitor;
        private RingBuffer<T> ring;

        #endregion Members

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Protected Methods

        /// <summary>
        /// PropertyChanged event (per <see cref="INotifyPropertyChanged" />).
        /// </summary>
        protected virtual void OnPropertyChanged( PropertyChangedEventArgs e )
        {
            if( PropertyChanged != null )
                PropertyChanged( this, e );
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Helper to raise a PropertyChanged event
        /// </summary>
        private void OnPropertyChanged( string propertyName )
        {
            OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion Private Methods

        #region Methods

        /// <summary>
        /// Meant for a using block: Dispose on the returned monitor lowers the busy count again.
        /// </summary>
        protected IDisposable BlockReentrancy()
        {
            monitor.Enter();
            return monitor;
        }

        protected void CheckReentrancy()
        {
            if( monitor.Busy )
                // we can allow changes if there's only one listener - the problem
                // only arises if reentrant changes make the original event args
                // invalid for later listeners.  This keeps existing strategy working
                // for all current listeners
                if( CollectionChanged != null
                    && CollectionChanged.GetInvocationList().Length > 1
                )
                    throw new InvalidOperationException( "Collection Reentrancy Not Allowed" );
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// A counter rather than a flag, so nested raises stay busy until the outermost one ends.
        /// </summary>
        [Serializable]
        class SimpleMonitor : IDisposable
        {
            #region Members

            int busyCount;

            #endregion Members

            #region Public Properties

            public Boolean Busy
            {
                get { return busyCount > 0; }
            }

            #endregion Public Properties

            #region Public Methods

            public void Enter()
            {
                ++busyCount;
            }

            public void Dispose()
            {
                --busyCount;
            }

            #endregion Public Methods
        }

        #endregion Nested Types
    }
}
