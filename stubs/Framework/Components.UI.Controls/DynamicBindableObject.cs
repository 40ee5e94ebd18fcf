// Stand-in for the controls library's bindable object (outside code): property values kept by name, with change notification.
using System.Collections.Generic;
using System.ComponentModel;

namespace Components.UI.Controls
{
    public abstract class DynamicBindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetPropertyValue<T>(string propertyName)
        {
            object value;
            return _values.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        /// <summary>Stores the value and notifies when it differs from the one kept.</summary>
        protected void SetPropertyValue<T>(string propertyName, T value)
        {
            if (_values.ContainsKey(propertyName) && Equals(_values[propertyName], value))
                return;
            _values[propertyName] = value;
            NotifyPropertyChanged(propertyName);
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
