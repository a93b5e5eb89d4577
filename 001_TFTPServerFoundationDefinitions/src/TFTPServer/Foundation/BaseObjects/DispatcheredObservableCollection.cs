using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TFTPServer.Foundation.BaseObjects
{
    /// <summary>
    /// Raises its change events through DispatcherInvoker: on DispatcherHelper's UI dispatcher
    /// while that dispatcher runs, else on the caller's thread.
    /// </summary>
    public class DispatcheredObservableCollection<T> : ObservableCollection<T>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            DispatcherInvoker.Invoke(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            DispatcherInvoker.Invoke(() => base.OnPropertyChanged(e));
        }
    }
}
