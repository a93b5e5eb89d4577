using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;

namespace TFTPServer.Foundation.BaseObjects
{
    /// <summary>
    /// Raises its change events on DispatcherHelper's UI dispatcher while that dispatcher's thread
    /// is running, else on the caller's thread, so a process without a UI loop never waits on it.
    /// </summary>
    public class DispatcheredObservableCollection<T> : ObservableCollection<T>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Raise(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            Raise(() => base.OnPropertyChanged(e));
        }

        private static void Raise(Action action)
        {
            var dispatcher = DispatcherHelper.UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess() || dispatcher.Thread.ThreadState != ThreadState.Running)
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Send, action);
        }
    }
}
