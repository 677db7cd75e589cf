using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QuameNix.UI
{
    /// <summary>
    /// The common base of the view models: raises PropertyChanged when Set changes a field.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns and raises the event only when the default comparer sees a change, and returns
        /// whether it did.
        /// </summary>
        public bool Set<T>(string propertyName, ref T field, T newValue = default(T))
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The same, with the property named by an expression such as () => sName.
        /// </summary>
        public bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue = default(T))
        {
            return Set(((MemberExpression)propertyExpression.Body).Member.Name, ref field, newValue);
        }
    }
}
