/*
 * Binds one editor object to one named property of a parent that reports property changes and
 * per-property errors. SetProperty looks the property up through TypeDescriptor, subscribes to the
 * parent's PropertyChanged and loads the current value. After that, edits flow back through
 * SetPropertyValue, and outside changes flow in through OnItemPropertyChanged; both paths are
 * followed by a check that sets Error. Subclasses supply the value field, the load step and the
 * check: BoolPropertyViewModel for a bool, and SelectionPropertyViewModel for a choice from
 * labeled values. SetProperty calls Clear first, so rebinding removes the old subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    public abstract class PropertyViewModel : ViewModelBase, INotifyErrorAndPropertyChanged
    {
        /// <summary>
        /// Starts empty, so a fresh editor shows no error and the first real message counts as a
        /// change.
        /// </summary>
        private string error = string.Empty;

        public PropertyViewModel()
        {

        }

        /// <summary>
        /// Each subclass names the property type it is meant for: Boolean for the bool editor and
        /// object for the selection editor.
        /// </summary>
        protected abstract Type SupportedPropertyType { get; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual string Error
        {
            get
            {
                return error;
            }
            set
            {
                // Only an actual change of text raises PropertyChanged and ErrorsChanged. The
                // ErrorsChanged argument uses Property.Name, so a new text must be set only while
                // a property is bound.
                if (!string.Equals(error, value, StringComparison.CurrentCulture))
                {
                    error = value;
                    OnPropertyChanged(() => Error);
                    NotifyErrorChanged(Property.Name);
                }
            }
        }

        /// <summary>
        /// Both are set by SetProperty and reset to null by Clear; HasProperty is true only while
        /// both are present.
        /// </summary>
        protected INotifyErrorAndPropertyChanged Parent { get; private set; }
        protected PropertyDescriptor Property { get; private set; }
        protected bool HasProperty
        {
            get
            {
                return Parent != null && Property != null;
            }
        }

        /// <summary>
        /// Returns the single Error text for any property name, because one editor covers one
        /// property.
        /// </summary>
        public virtual string this[string propertyName]
        {
            get
            {
                return Error;
            }
        }

        #region Public methods

        public virtual void SetProperty(INotifyErrorAndPropertyChanged parent, string propertyName)
        {
            Clear();
            Parent = parent;
            // Looked up on the parent instance first, with a case-sensitive name match.
            this.Property = TypeDescriptor.GetProperties(Parent).Find(propertyName, false);
            if (Property == null)
            {
                // Fallback for a property declared only on an interface of the parent's type. The
                // loop does not stop at a match, so when several interfaces declare the name, the
                // last one found wins.
                foreach (var interfaceType in parent.GetType().GetInterfaces())
                {
                    var interfaceProperty = TypeDescriptor.GetProperties(interfaceType).Find(propertyName, false);
                    if (interfaceProperty != null)
                    {
                        Property = interfaceProperty;
                    }
                }
            }
            // If no property was found, the editor stays unbound: nothing is subscribed and no
            // value is loaded.
            if (HasProperty)
            {
                Parent.PropertyChanged += OnItemPropertyChanged;
                SetPropertyFromParentAndCheck();
            }
        }

        public override void Clear()
        {
            base.Clear();
            if (HasProperty)
            {
                Parent.PropertyChanged -= OnItemPropertyChanged;
            }
            Parent = null;
            Property = null;
        }

        /// <summary>
        /// Rebinds to the same parent and property, reloading the value and its error. The
        /// arguments are read before SetProperty clears them, but a property must already be bound.
        /// </summary>
        public virtual void Refresh()
        {
            SetProperty(Parent, Property.Name);
        }

        #endregion

        #region Protected

        /// <summary>
        /// Returns default(T) when the property type cannot be stored in T. For example,
        /// GetPropertyValue&lt;bool&gt; on an int property yields false, while T = object accepts
        /// any property type.
        /// </summary>
        protected T GetPropertyValue<T>()
        {
            var value = default(T);
            if (typeof(T).IsAssignableFrom(Property.PropertyType))
            {
                value = (T)Property.GetValue(Parent);
            }
            return value;
        }

        protected void SetPropertyValue(object value)
        {
            if (HasProperty)
            {
                // A value the property can neither take directly nor convert is dropped without a
                // message. For example, a string "12" for an int property passes through
                // Int32Converter and is stored as 12.
                var success = false;
                if (value == null)
                {
                    // Null is accepted only for non-primitive property types: a bool property
                    // rejects it, while a string or bool? property takes it.
                    if (!Property.PropertyType.IsPrimitive)
                    {
                        success = true;
                    }
                }
                else if (Property.PropertyType.IsAssignableFrom(value.GetType()) || Property.Converter.CanConvertFrom(value.GetType()))
                {
                    success = true;
                }

                if (success)
                {
                    // The handler is taken off during the write so that the change this editor
                    // makes does not come back and reload it. A value of another type is converted
                    // by the property's converter first.
                    Parent.PropertyChanged -= OnItemPropertyChanged;
                    Property.SetValue(Parent, value == null || Property.PropertyType.IsAssignableFrom(value.GetType()) ? value : Property.Converter.ConvertFrom(value));
                    Parent.PropertyChanged += OnItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Loads before checking, because Validate looks at the freshly loaded value. A passing
        /// check takes the parent's own error for the property; a failing check shows the editor's
        /// message instead.
        /// </summary>
        protected virtual void SetPropertyFromParentAndCheck()
        {
            SetPropertyFromParent();
            string message;
            if (Validate(out message))
            {
                Error = Parent[Property.Name];
            }
            else
            {
                Error = message;
            }
        }

        /// <summary>
        /// Implementations here write the backing field, not the public Value setter, so loading
        /// never writes back to the parent.
        /// </summary>
        protected abstract void SetPropertyFromParent();
        protected abstract bool Validate(out string message);

        #endregion
        
        #region Event handlers
        
        /// <summary>
        /// Matched with ordinal comparison, so only exact name changes reload the value; an empty
        /// name means that all properties changed.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName.Equals(Property.Name, StringComparison.Ordinal))
            {
                SetPropertyFromParentAndCheck();
            }
        }
        #endregion

        /// <summary>
        /// Raises ErrorsChanged with the bound property's name, and only when a handler is
        /// attached.
        /// </summary>
        private void NotifyErrorChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Editor for a bool property; its check always passes, so every change of Value is written to
    /// the parent.
    /// </summary>
    public class BoolPropertyViewModel : PropertyViewModel
    {
        private bool value;

        public BoolPropertyViewModel()
        {
        }

        #region Properties

        public virtual bool Value
        {
            get { return value; }
            set
            {
                // On a real change the steps are: store, validate, write to the parent, take the
                // parent's error, then notify. Assigning the same value again does nothing.
                if (this.value != value)
                {
                    this.value = value;
                    string message;
                    if (Validate(out message))
                    {
                        SetPropertyValue(Value);
                        Error = Parent[Property.Name];
                    }
                    else
                    {
                        Error = message;
                    }
                    OnPropertyChanged(() => Value);
                }
            }
        }

        protected override Type SupportedPropertyType { get { return typeof(Boolean); } }

        #endregion
        #region Methods

        /// <summary>
        /// Always returns true with an empty message.
        /// </summary>
        protected override bool Validate(out string message)
        {
            message = string.Empty;
            return string.IsNullOrEmpty(message);
        }

        protected override void SetPropertyFromParent() 
        {
            // A non-bool property loads as false, because GetPropertyValue falls back to default.
            value = GetPropertyValue<bool>();
            OnPropertyChanged(() => Value);
        }
        #endregion
    }

    /// <summary>
    /// Editor that picks a property value from ValuesSource. A selection shows only when the list
    /// holds a value equal to the parent's, since entries are matched by their underlying values.
    /// </summary>
    public class SelectionPropertyViewModel : PropertyViewModel
    {
        private LabeledValue labeledValue;
        private readonly ObservableCollection<LabeledValue> valuesSource = new ObservableCollection<LabeledValue>();

        public SelectionPropertyViewModel()
        {
        }

        #region Properties

        public virtual LabeledValue Value
        {
            get { return labeledValue; }
            set
            {
                // A null selection is ignored, so the view cannot clear Value; it becomes null
                // only when loading finds no matching entry.
                if (value != null)
                {
                    // Compares the values with Equals, so two equal boxed values count as the same.
                    if (labeledValue == null || !Equals(labeledValue.Value, value.Value))
                    {
                        labeledValue = value;
                        string message;
                        if (Validate(out message))
                        {
                            SetConvertedPropertyValue();
                            Error = Parent[Property.Name];
                        }
                        else
                        {
                            Error = message;
                        }
                        OnPropertyChanged(() => Value);
                    }
                }
            }
        }
        public ObservableCollection<LabeledValue> ValuesSource
        {
            get
            {
                return valuesSource;
            }
        }
        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(object);
            }
        }
        #endregion
        #region Methods
        
        /// <summary>
        /// Replaces the choices. The input is copied to a list so sorting leaves the caller's
        /// collection untouched, and each element is wrapped with an optional label. The current
        /// selection is then reloaded from the parent against the new entries.
        /// </summary>
        public void SetValuesSource<T>(System.Collections.Generic.ICollection<T> newElements, Func<T, string> getLabel = null, Comparison<T> comparison = null)
        {
            valuesSource.Clear();
            var localCopy = newElements.ToList();
            if (comparison != null)
            {
                localCopy.Sort(comparison);
            }
            if (getLabel != null)
            {
                foreach(var element in localCopy)
                {
                    valuesSource.Add(new LabeledValue { Value = element, Label = getLabel(element) });
                }
            }
            else
            {
                // Without a label function, Label stays null, so the entry displays its value's
                // ToString.
                foreach (var element in localCopy)
                {
                    valuesSource.Add(new LabeledValue { Value = element});
                }
            }
            if (HasProperty)
            {
                SetPropertyFromParentAndCheck();
            }
        }

        protected override void SetPropertyFromParent()
        {
            labeledValue = GetConvertedPropertyValue();
            OnPropertyChanged(() => Value);
        }

        /// <summary>
        /// Returns null when no entry holds the parent's value, for instance after ValuesSource is
        /// replaced by a list that lacks it.
        /// </summary>
        protected virtual LabeledValue GetConvertedPropertyValue()
        {
            var baseValue = GetPropertyValue<object>();
            // Matched with Equals, so a boxed value type finds its entry.
            return ValuesSource.FirstOrDefault(pair => Equals(pair.Value, baseValue));
        }

        /// <summary>
        /// Writes the entry's underlying value, which SetPropertyValue converts when needed.
        /// </summary>
        protected virtual void SetConvertedPropertyValue()
        {
            SetPropertyValue(Value.Value);
        }

        protected override bool Validate(out string message)
        {
            message = string.Empty;
            return true;
        }
        #endregion

        /// <summary>
        /// Pairs a choice's value with its display text.
        /// </summary>
        public class LabeledValue
        {
            public object Value { get; set; }
            public string Label { get; set; }
            /// <summary>
            /// Label is preferred; with no label, a Value of 3 shows as "3", and a null Value shows
            /// as an empty string.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(Label))
                {
                    return Value == null ? string.Empty : Value.ToString();
                }
                return Label;
            }
        }
    }
}
