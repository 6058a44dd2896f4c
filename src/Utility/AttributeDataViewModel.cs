/*
 * Wraps one attribute definition and its value for editing, and tracks whether either changed and
 * whether they carry errors. Errors live in a DataErrorInfoBehavior. Setting the definition
 * records the definition's own Error, and setting the value records the message from
 * CheckHelper.CheckAttributeValueType. Each ErrorChanged event re-raises Error, copies HasError
 * and marks the item modified when an error exists.
 */
using System.ComponentModel;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class AttributeDataViewModel : BindableBase, IEditableViewModel
    {
        private IAttributeDefinition attributeDefinition;
        private object attributeValue;
        private bool canValueAttachToRepository;
        private bool isModified;
        private bool hasError;

        public AttributeDataViewModel(IAttributeDefinition attributeDefinition, object value)
        {

            DataErrorInfoBehavior = new DataErrorInfoBehavior();
            // IsModified is only ever raised in this handler, never cleared, so an error that
            // later goes away still leaves the item modified.
            DataErrorInfoBehavior.ErrorChanged += (object sender, DataErrorsChangedEventArgs args) =>
            {
                OnPropertyChanged(() => Error);
                HasError = DataErrorInfoBehavior.HasError;
                IsModified = this.IsModified || hasError;

            };
    	    // Both property names are registered here before the assignments below, whose setters
    	    // call SetError for these same names.
    	    DataErrorInfoBehavior.Add(() => AttributeDefinition);
            DataErrorInfoBehavior.Add(() => Value);
            
            // The definition is assigned before the value because the Value setter calls
            // AttributeDefinition.IsDefaultValue.
            AttributeDefinition = attributeDefinition;
            Value = value;
            // Both setters above set IsModified to true, so this reset makes a freshly built item
            // start unmodified.
            IsModified = false;
        }

        

        public IAttributeDefinition AttributeDefinition
        {
            get { return attributeDefinition; }
            set
            {
                if (attributeDefinition != value)
                {
                    attributeDefinition = value;
                    IsModified = true;
                    // The new definition must be non-null, since its Error is read here without a
                    // check.
                    DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => AttributeDefinition), attributeDefinition.Error);
                    OnPropertyChanged(() => AttributeDefinition);
                }
            }

        }

        public object Value
        {
            get { return attributeValue; }
            set
            {
                // Null replaced by null counts as no change. When only the old value is null,
                // Equals is called on the new value instead, so the comparison never dereferences
                // null.
                if (attributeValue == null && value == null)
                {
                    return;
                }

                var valueEquals = attributeValue != null ? attributeValue.Equals(value) : value.Equals(attributeValue);

                if (!valueEquals)
                {
                    attributeValue = value;
                    IsModified = true;
                    // A value equal to the definition's default is marked as not attachable to the
                    // repository.
                    CanValueAttachToRepository = !AttributeDefinition.IsDefaultValue(attributeValue);
                    string error;
                    // The returned bool is ignored; only the out message is stored, under the
                    // property name Value.
                    CheckHelper.CheckAttributeValueType(attributeValue, out error);
                    DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Value), error);
                    OnPropertyChanged(() => Value);
                }

            }
        }

        public bool CanValueAttachToRepository
        {
            get { return canValueAttachToRepository; }
            protected set {

                if (canValueAttachToRepository != value)
                {
                    canValueAttachToRepository = value;
                }
            }
        }


        public virtual bool IsModified
        {
            get { return isModified; }
            protected set { SetProperty(ref isModified, value); }
        }


        public virtual bool HasError
        {
            get { return hasError; }
            private set
            {
                SetProperty(ref hasError, value);
                // A true error state forces IsModified on, while a false one leaves it as it was.
                this.IsModified = this.IsModified || hasError;
            }
        }


        public virtual string Error
        {
            get { return DataErrorInfoBehavior.Error; }
        }

        /// <summary>
        /// Returns the error text the behavior holds for the given property name.
        /// </summary>
        public string this[string propertyName]
        {
            get { return DataErrorInfoBehavior[propertyName]; }
        }

        protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }
    }
}
