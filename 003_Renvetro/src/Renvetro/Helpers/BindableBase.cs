/*
 * Base for bindable objects: SetProperty stores a new value and raises PropertyChanged with the
 * caller's property name only when the value differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renvetro.Helpers
{
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);

            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means a subscriber leaving after the null check
            // cannot cause a null call.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
