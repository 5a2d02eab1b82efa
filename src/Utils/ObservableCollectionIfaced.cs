using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ula.Utils
{
    /// <summary>
    /// A list that tells of its changes, as a view binds to it.
    /// </summary>
    public interface IObservableCollection<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    public class ObservableCollectionIfaced<T> : ObservableCollection<T>, IObservableCollection<T>
    {
    }
}
