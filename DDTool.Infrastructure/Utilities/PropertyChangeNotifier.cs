using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// Base class of the view models: raises PropertyChanged for the properties it sets.
    /// </summary>
    public class PropertyChangeNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Stores the value and raises the notification; returns whether the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) { return false; }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// A null or empty name refreshes every binding of the object.
        /// </summary>
        public void RaisePropertyChanged(string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.IsNullOrEmpty(propertyName) ? null : propertyName));
        }
    }
}
