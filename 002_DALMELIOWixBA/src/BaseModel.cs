namespace DALMELIO.WixBA
{
    /// <summary>
    /// Base of the view models: PropertyNotifyBase's OnPropertyChanged plus SetProperty
    /// (the same helper 018's BaseModel has).
    /// </summary>
    public abstract class BaseModel : PropertyNotifyBase
    {
        /// <summary>
        /// Stores the value and raises PropertyChanged for propertyName when it differs from the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
