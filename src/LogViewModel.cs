/*
 * Holds the log lines shown in a view and raises change notifications so a bound view can follow
 * them. Lines arrive through NewLineOnline, either as a growing collection or as a ring buffer
 * sized by Limit when IsLimited is on. Turning limiting on or off, or changing Limit while
 * limited, swaps in a new empty collection and raises a Lines change. Search results come in
 * through IMultiSelectable.Select, which flags the matching lines and reports a row to scroll to,
 * while a picked item is passed on to Selected subscribers as its index.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Ula.Features;
using Ula.Utils;

namespace Ula {
    class LogViewModel : INotifyPropertyChanged, IMultiSelectable, ISelectable
    {
        private int limit = 1000;
        private IObservableCollection<Line> lines = new ObservableCollectionIfaced<Line>();
        private bool isShowNewest = true;
        /// <summary>
        /// Starts as a no-op delegate, so the SelectedItem setter can invoke it even when nothing
        /// has subscribed to Selected.
        /// </summary>
        private Action<int> optSelected = _ => { };
        private bool isLimited = false;
        private Action<int,int> showLineCB = null;
        public event PropertyChangedEventHandler PropertyChanged;


        public LogViewModel(Action<int,int> showLineCB)
        {
            this.showLineCB = showLineCB;
        }

        public void NewLineOnline(string line)
        {
            this.lines.Add(new Line(line));
        }


        public void NewLineOnline(int idx, string line)
        {
            this.lines.Add(new Line(idx, line));
        }

        public void Clear()
        {
            lines.Clear();
        }

        public IObservableCollection<Line> Lines
        {
            get{return this.lines;}
            protected set { this.lines = value; OnPropertyChanged("Lines"); }
        }

        public bool IsShowNewest
        {
            get {return this.isShowNewest;}
            set { this.isShowNewest = value; OnPropertyChanged("IsShowNewest");}
        }

        public bool IsLimited
        {
            get { return isLimited; }
            set
            {
                // Only a real change swaps the collection, so setting the same value keeps the
                // lines already held.
                if (value != isLimited)
                {
                    // The new collection starts empty, so lines gathered before the switch are not
                    // carried over.
                    if (value)
                        Lines = new ObservableRingBuffer<Line>(limit);
                    else
                        Lines = new ObservableCollectionIfaced<Line>();
                    isLimited = value;
                    OnPropertyChanged("IsLimited");
                }
            }
        }

        public int Limit
        {
            get { return limit; }
            set
            {
                if (value != limit)
                {
                    // While limited, a new ring buffer replaces the old one before limit is
                    // updated; when not limited only the stored value changes and takes effect on
                    // the next switch to limited.
                    if (isLimited)
                        Lines = new ObservableRingBuffer<Line>(value);
                    limit = value; OnPropertyChanged("Limit");
                }
            }
        }

        public class Line : NotifyPropertyChanged
        {
            /// <summary>
            /// Stays -1 for lines built without an index, so Select matches them only if its list
            /// contains -1.
            /// </summary>
            public int idx = -1;
            public String  line;
            public bool selected =false;
            public Line(string line) {this.line = line;}

            public Line(int idx, string line)
            {
                this.idx = idx;
                this.line = line;
            }

            public String Text { get{return this.line;} }
            public bool IsSelected { get { return this.selected;  } set { this.selected = value; OnPropertyChanged("IsSelected"); } }
        }

        #region SearchHandling

        public Line  SelectedItem
        {
            // Always reads as null, so a bound view never shows a current item from here.
            get { return null; }
            set
            {
                // Expects a non-null value, because its idx is read here and handed to Selected
                // subscribers.
                this.optSelected(value.idx);
            }
        }
        
        void IMultiSelectable.Select(System.Collections.Generic.IList<Int32> list)
        {
            int scrollToIdx = -1;
            int selected = 0;
            // Search indexes are compared to each line's idx, not to its row, and scrollToIdx ends
            // on the last matching row; for example, idx values 3 and 7 in rows 0 and 4 give a
            // callback of (4, Count).
            for (int i=0;i<lines.Count;i++)
            {
                if (list.Contains(lines[i].idx))
                {
                    lines[i].IsSelected = true;
                    selected++;
                    scrollToIdx = i;
                }
                else
                {
                    lines[i].IsSelected = false;
                }
            }
            if (scrollToIdx >= 0)
                showLineCB(scrollToIdx, lines.Count);

        }

        void ISelectable.Unselect()
        {
            Unselect();
        }

        private void Unselect()
        {
            // Collects the selected lines into a list first, then clears each one through
            // IsSelected so a change notification is raised.
            lines.Where(l => l.selected).ToList().ForEach(l => l.IsSelected = false);
        }

        public event Action<int> Selected
        {
            add { optSelected += value; }
            remove { optSelected -= value; }
        }
        #endregion
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }


    }
}
