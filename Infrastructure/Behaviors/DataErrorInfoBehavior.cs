using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors
{
    /// <summary>
    /// The error bookkeeping of a view model: one message per registered property.
    /// </summary>
    public interface IDataErrorInfoBehavior : IDataErrorInfo
    {
        bool HasError { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorChanged;

        /// <summary>
        /// Registers a property by name; its getter is not called.
        /// </summary>
        void Add<T>(Expression<Func<T>> property);

        /// <summary>
        /// Registers a child whose own error is reported as the error of the property.
        /// </summary>
        void Add<T>(T child, Expression<Func<T>> property) where T : INotifyPropertyChanged, IDataErrorInfo;

        void SetError(string propertyName, string error);

        void SetError<T>(Expression<Func<T>> property, string error);
    }

    /// <summary>
    /// Keeps one message per property; an empty message clears it. Error joins all messages, so
    /// it is empty exactly when HasError is false. ErrorChanged fires on every change of a
    /// message, and a child's change of its Error updates its property's message.
    /// </summary>
    public class DataErrorInfoBehavior : IDataErrorInfoBehavior, ISetError
    {
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorChanged;

        public bool HasError
        {
            get { return errors.Values.Any(error => !string.IsNullOrEmpty(error)); }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, errors.Values.Where(error => !string.IsNullOrEmpty(error))); }
        }

        public string this[string columnName]
        {
            get
            {
                string error;
                return errors.TryGetValue(columnName, out error) ? error ?? string.Empty : string.Empty;
            }
        }

        public void Add<T>(Expression<Func<T>> property)
        {
            var propertyName = PropertySupport.ExtractPropertyName(property);
            if (!errors.ContainsKey(propertyName))
            {
                errors.Add(propertyName, string.Empty);
            }
        }

        public void Add<T>(T child, Expression<Func<T>> property) where T : INotifyPropertyChanged, IDataErrorInfo
        {
            var propertyName = PropertySupport.ExtractPropertyName(property);
            Add(property);
            child.PropertyChanged += (sender, args) =>
            {
                if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == "Error")
                {
                    SetError(propertyName, child.Error);
                }
            };
            SetError(propertyName, child.Error);
        }

        public void SetError(string propertyName, string error)
        {
            error = error ?? string.Empty;
            string current;
            if (!errors.TryGetValue(propertyName, out current) || current != error)
            {
                errors[propertyName] = error;
                ErrorChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public void SetError<T>(Expression<Func<T>> property, string error)
        {
            SetError(PropertySupport.ExtractPropertyName(property), error);
        }
    }
}
