/*
 * Gives view models a PropertyChanged event and a Set helper that assigns a backing field and
 * raises the event only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TurbulenceTunnelEffect.ViewModel
{
    /// <summary>
    /// This class contains the common code for all VMs.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the value differed and was assigned. Omitting newValue resets the
        /// field to default(T). An exception from a handler is swallowed and returns false even
        /// though the field was already assigned.
        /// </summary>
        public bool Set<T>(string propertyName,ref T field,T newValue = default(T))
        {
            try
            {
                if (!EqualityComparer<T>.Default.Equals(field, newValue))
                {
                    field = newValue;
                    this.RaisePropertyChanged(propertyName);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
    }
}
