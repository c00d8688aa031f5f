/*
 * Base for bindable view models. SetProperty assigns a backing field and raises PropertyChanged
 * only when the value actually changes.
 */
using System;
using System.ComponentModel;

namespace DALMELIO.Uninstall
{
    public abstract class BaseModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            var oldValue = storage;
            // object.Equals handles nulls, so setting null over null returns false and raises
            // nothing.
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
        #endregion
    }
}
