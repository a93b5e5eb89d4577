using System;
using System.ComponentModel;

namespace TFTPServer.Foundation.BaseObjects
{
    /// <summary>
    /// Base for objects bound to views; the event is not part of the serialized form.
    /// </summary>
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
