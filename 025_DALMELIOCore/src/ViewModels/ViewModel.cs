using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace DALMELIO.Core.ViewModels
{
    /// <summary>
    /// Base view model: raises PropertyChanged when SetProperty changes a value. Members that the
    /// class does not declare are read and written through GetValue and SetValue, which a
    /// subclass overrides to expose named values (e.g. the columns of a row).
    /// </summary>
    public class ViewModel : DynamicObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The value of a member the class does not declare; null unless overridden.</summary>
        public virtual object GetValue(string item)
        {
            return null;
        }

        /// <summary>Sets a member the class does not declare; ignored unless overridden.</summary>
        public virtual void SetValue(string item, object value)
        {
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = GetValue(binder.Name);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            SetValue(binder.Name, value);
            OnPropertyChanged(binder.Name);
            return true;
        }
    }
}
