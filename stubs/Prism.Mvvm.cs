// Stand-in for Prism 5's Microsoft.Practices.Prism.Mvvm (not served here): only the members the
// module calls, written from its callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Practices.Prism.Mvvm
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a name or for a property expression.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> propertyExpression)
        {
            return SetProperty(ref storage, value, PropertySupport.ExtractPropertyName(propertyExpression));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(PropertySupport.ExtractPropertyName(propertyExpression));
        }
    }

    public static class PropertySupport
    {
        /// <summary>
        /// The name of the last member of a property expression, e.g. "Name" for () => this.Item.Name.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            var member = propertyExpression.Body as MemberExpression;
            var property = member?.Member as PropertyInfo;
            if (property == null || property.GetGetMethod(true).IsStatic)
            {
                throw new ArgumentException("The expression must name an instance property.", nameof(propertyExpression));
            }

            return property.Name;
        }
    }
}
