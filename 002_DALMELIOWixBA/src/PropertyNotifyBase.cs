using System.ComponentModel;
using System.Diagnostics;

namespace DALMELIO.WixBA
{
    /// <summary>
    /// Base class to implement INotifyPropertyChanged features.
    /// </summary>
    public abstract class PropertyNotifyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Creates the property notify base.
        /// </summary>
        protected PropertyNotifyBase()
        {
        }

        /// <summary>
        /// Raised when a public property of this object has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Looks up a property by name on this object.
        /// </summary>
        /// <param name="propertyName">The name of the property to look up.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Look up the property by name among this object's properties.
            PropertyDescriptor descriptor = System.ComponentModel.TypeDescriptor.GetProperties(this)[propertyName];
        }

        /// <summary>
        /// Notifies object users that a public property of this object changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no handler attached the event field is null, so nothing is raised; invoking it
            // unchecked would throw NullReferenceException.
            if (null != this.PropertyChanged)
            {
                // The name is passed through unchecked, so it must match the public property name
                // exactly for bindings to refresh.
                PropertyChangedEventArgs propArgs = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, propArgs);
            }
        }
    }
}
