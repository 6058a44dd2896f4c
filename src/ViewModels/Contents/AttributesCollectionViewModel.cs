/*
 * Presents the attribute definitions of an IHasAttributes parent as a sorted observable list of
 * AttributeDataViewModel items and writes their values back to the parent. Reading Attributes
 * builds the list from the parent's definitions. The view model listens to each item, to each
 * item's definition and to the collection itself, and turns those events into its IsModified flag
 * and into errors kept in a DataErrorInfoBehavior. FlushToRepository then writes the values to the
 * parent with repository change detection switched off. Changing Parent, Clear or Refresh discards
 * the list and unhooks every item, and the next read of Attributes rebuilds it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>
    /// ViewModel for filled or edited attributes
    /// </summary>
    public class AttributesCollectionViewModel : ViewModelBase, INeedsFlushToRepository, INotifyErrorAndPropertyChanged, IDataErrorInfo, INotifyPropertyChanged, ISetError
    {
        /// <summary>
        /// Handlers are created once and kept in fields, so the same delegate instances can be both
        /// added and removed across collection rebuilds, sorting and item removal.
        /// </summary>
        readonly NotifyCollectionChangedEventHandler attributesCollectionChangedHandler;
        readonly PropertyChangedEventHandler attributesChangedHandler;

        readonly DelegateCommand addAttributeDefinitionCommand;
        readonly DelegateCommand<AttributeDataViewModel> removeSelectedAttributeDefinitionCommand;

        /// <summary>
        /// Null means the list is not built yet; the Attributes getter builds it on demand.
        /// </summary>
        ObservableCollection<AttributeDataViewModel> attributes;
        IHasAttributes parent;
        IInteractionRequestProvider requestProvider;
        bool isModified;
        bool hasError;
        /// <summary>
        /// Kept in a field so the handler subscribed to DataErrorInfoBehavior.ErrorChanged stays
        /// reachable for the lifetime of this view model.
        /// </summary>
        EventHandler<DataErrorsChangedEventArgs> dataErrorChangedHandler;

        public AttributesCollectionViewModel() : base()
        {
            // A fresh collection counts as new, so FlushToRepository does not clear the parent's
            // existing values until IsNew is set to false.
            this.IsNew = true;

            this.DataErrorInfoBehavior = new DataErrorInfoBehavior();
            // Whenever the behavior's errors change, the Error binding is refreshed and HasError
            // is copied; any error also forces IsModified to true.
            this.dataErrorChangedHandler = (sender, args) =>
            {
                this.OnPropertyChanged(() => this.Error);
                this.HasError = this.DataErrorInfoBehavior.HasError;
                // this is necessary, bacuse it should not be possible to save a collection with errors
                this.IsModified = this.IsModified || this.hasError;
            };
            this.DataErrorInfoBehavior.ErrorChanged += this.dataErrorChangedHandler;

            // Outside design mode the dialog provider is resolved from the service locator; in the
            // designer it stays null, so the add and remove dialogs cannot be shown there.
            if (!DesignMode.IsInDesignMode)
            {
                this.requestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
            }
            this.attributesCollectionChangedHandler = new NotifyCollectionChangedEventHandler(this.OnAttributesCollectionChanged);
            this.attributesChangedHandler = new PropertyChangedEventHandler(this.OnAttributeChanged);
            this.addAttributeDefinitionCommand = new DelegateCommand(this.AddAttributeDefinitionAction, this.CanAddAttributeDefinitionAction);
            this.removeSelectedAttributeDefinitionCommand = new DelegateCommand<AttributeDataViewModel>(this.RemoveSelectedAttributeDefinitionAction, this.CanRemoveSelectedAttributeDefinitionAction);
            // Registers Attributes as the property name under which every item's error is
            // reported.
            this.DataErrorInfoBehavior.Add(() => this.Attributes);
        }

        public IHasAttributes Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                // Reference comparison; setting the same parent again keeps the current list.
                if (this.parent != value)
                {
                    // The old list is dropped and its items unhooked before the new parent is
                    // stored, so the next Attributes read rebuilds from the new parent's
                    // definitions.
                    this.ResetAttributeDataViewModelCollection();
                    this.parent = value;

                    this.OnPropertyChanged(() => this.Parent);
                }
            }
        }

        public ICollection<AttributeDataViewModel> Attributes
        {
            get
            {
                // CreateAttributes reads the definitions from the parent, so Parent must be set
                // before Attributes is first read.
                if (this.attributes == null)
                {
                    this.CreateAttributes();
                }
                return this.attributes;
            }
        }

        /// <summary>
        /// Indicates whether this collection of attributes currently represents
        /// a collection of new attributes.  Everytime flush to repository a new 
        /// attribute is created if only set to true.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Indicates whether this ViewModel was changed (This value must be resetted after a session is saved
        /// by the containing ViewModel!
        /// </summary>
        public virtual bool IsModified
        {
            get
            {
                return this.isModified;
            }

            protected set
            {
                // SetProperty raises IsModified only when the value actually changes.
                this.SetProperty(ref this.isModified, value, "IsModified");
            }
        }

        public virtual bool HasError
        {
            get
            {
                return this.hasError;
            }

            private set
            {
                // Setting HasError true also sets IsModified true, but setting it false never
                // clears IsModified.
                this.SetProperty(ref this.hasError, value, "HasError");

                // this is necessary, bacuse it should not be possible to save a collection with errors
                this.IsModified = this.IsModified || this.hasError;
            }
        }

        /// <summary>
        /// Alias that returns the same command instance as AddAttributeDefinitionCommand.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return this.AddAttributeDefinitionCommand;
            }
        }

        public ICommand AddAttributeDefinitionCommand
        {
            get
            {
                return this.addAttributeDefinitionCommand;
            }
        }

        public ICommand RemoveSelectedAttributeDefinitionCommand
        {
            get
            {
                return this.removeSelectedAttributeDefinitionCommand;
            }
        }

        public virtual string Error
        {
            get
            {
                return this.DataErrorInfoBehavior.Error;
            }
        }

        /// <summary>
        /// Per-property validation message for IDataErrorInfo, looked up in the shared behavior.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return this.DataErrorInfoBehavior[propertyName];
            }
        }

        protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }

        /// <summary>
        /// Orders items by definition name using the current culture, so items named Thickness,
        /// Bend and Material appear as Bend, Material, Thickness.
        /// </summary>
        public static int Compare(AttributeDataViewModel x, AttributeDataViewModel y)
        {
            return string.Compare(x.AttributeDefinition.Name, y.AttributeDefinition.Name, CultureInfo.CurrentCulture,  CompareOptions.None);
        }

        public override void Clear()
        {
            base.Clear();
            // Unhooks and drops the current list before Parent is cleared; the Parent setter then
            // finds it already null.
            this.ResetAttributeDataViewModelCollection();

            // Flags are reset only when a parent was set, and HasError is recomputed from the
            // remaining error text; if text remains, the HasError setter marks the collection
            // modified again.
            if (this.Parent != null)
            {
                this.Parent = null;
                this.IsModified = false;
                this.HasError = !string.IsNullOrEmpty(this.Error);
            }
        }

        public virtual void Refresh()
        {
            if (this.Parent != null)
            {
                // Flags are reset before the list is rebuilt, so loading the parent's stored
                // values leaves IsModified false unless an error is still present.
                this.IsModified = false;
                this.HasError = !string.IsNullOrEmpty(this.Error);
            }
            
            
            this.CreateAttributes();
        }

        /// <summary>
        /// Explicit implementation that forwards to the behavior, so any error set here is stored
        /// alongside the errors raised by the items.
        /// </summary>
        void ISetError.SetError(string propertyName, string errorMessage)
        {
            ((ISetError)this.DataErrorInfoBehavior).SetError(propertyName, errorMessage);
        }

        public void FlushToRepository()
        {
            foreach (AttributeDataViewModel attr in this.Attributes)
            {
                string name = string.Empty;
                if (attr.AttributeDefinition != null && !string.IsNullOrEmpty(attr.AttributeDefinition.Name))
                { 
                    name = attr.AttributeDefinition.Name;
                }
                
                string value = string.Empty;
                if (attr.Value != null)
                {
                    value = attr.Value.ToString();
                }
                string message = Localization.GetLocalizedMelradexMessage(60781, "Attribute with name '{0}' and value '{1}' has an error.", name, value);
            }


            // Config Business-Logic to create Attributes and its values as Properties to the Object...
            var attrs = this.attributes;
            // Change detection stays off while all attribute values are written and is switched
            // back on at the end.
            this.Repository.AutoDetectChangesEnabled = false;


            // *******************************
            // Remove Definitions before setting it, if the item is an old one. That
            // would probably be the cleaner solution. Otherwise Attributes can be left
            // in the part
            // *******************************
            if (!this.IsNew)
            {
                // The definitions are copied into an array and the loop runs over the copy rather
                // than over the collection that the parent returns.
                IAttributeDefinition[] attributesArray = new IAttributeDefinition[this.Parent.GetAllAttributeDefinitions().Count];
                this.Parent.GetAllAttributeDefinitions().CopyTo(attributesArray, 0);

                foreach (IAttributeDefinition attrDef in attributesArray)
                {
                    attrDef.TrySetValue(null, this.Parent);
                }
            }

            foreach (var attr in attrs)
            {
                // Only items that report CanValueAttachToRepository are written; the rest stay
                // null on an existing parent and unwritten on a new one.
                if (attr.CanValueAttachToRepository)
                {
                    attr.AttributeDefinition.TrySetValue(attr.Value, this.Parent);
                }
            }
            
            this.Repository.AutoDetectChangesEnabled = true;
            // After a flush the collection counts as unchanged until the next edit.
            this.IsModified = false;
        }

        protected override void OnEditEnabledChanged()
        {
            // The commands' CanExecute results can depend on the edit state, so bound controls are
            // told to query them again.
            base.OnEditEnabledChanged();

            this.addAttributeDefinitionCommand.RaiseCanExecuteChanged();
            this.removeSelectedAttributeDefinitionCommand.RaiseCanExecuteChanged();
        }

        void CreateAttributes()
        {
            this.ResetAttributeDataViewModelCollection();

            // Items are added to a new collection before its CollectionChanged handler is
            // attached, so loading the parent's values does not mark the collection modified.
            this.attributes = new ObservableCollection<AttributeDataViewModel>();
            foreach (var definition in this.parent.GetAllAttributeDefinitions())
            {
                // Each item starts with the value the definition currently holds for the parent.
                var data = new AttributeDataViewModel(definition, definition.GetValue(this.Parent));
                this.Add(data);
            }

            this.Sort();

            this.attributes.CollectionChanged += this.attributesCollectionChangedHandler;
            this.OnPropertyChanged(() => this.Attributes);
        }

        /// <summary>
        /// Sorts by copying the items to a list, sorting the list with Compare, then clearing and
        /// refilling the observable collection in that order.
        /// </summary>
        void Sort()
        {
            List<AttributeDataViewModel> listedAttributes = this.attributes.ToList();
            listedAttributes.Sort(Compare);

            // The handler is detached while the collection is refilled; otherwise each re-added
            // item would raise an Add event and set IsModified to true.
            this.attributes.CollectionChanged -= this.attributesCollectionChangedHandler;
            this.attributes.Clear();
            for (int i = 0; i < listedAttributes.Count; i++)
			{
                this.attributes.Add(listedAttributes[i]);		 
			}
            this.attributes.CollectionChanged += this.attributesCollectionChangedHandler;
        }

        /// <summary>
        /// Empty the <see cref="ObservableCollection{AttributeData}"/> Collection and cleanup of
        /// events and the callback handlers
        /// </summary>
        void ResetAttributeDataViewModelCollection()
        {
            if (this.attributes != null)
            {
                // Each item and its definition are unhooked, so items that are discarded no longer
                // change this view model's IsModified flag or errors.
                this.attributes.CollectionChanged -= this.attributesCollectionChangedHandler;
                foreach (var attributeData in this.attributes)
                {
                    attributeData.PropertyChanged -= this.attributesChangedHandler;
                    attributeData.AttributeDefinition.PropertyChanged -= this.attributesChangedHandler;
                }
                this.attributes.Clear();
                this.attributes = null;
            }
        }

        bool CanRemoveSelectedAttributeDefinitionAction(AttributeDataViewModel attributeData)
        { 
            // Always returns false, so the remove command stays disabled for every item.
            return false;
        }

        void RemoveSelectedAttributeDefinitionAction(AttributeDataViewModel attributeData)
        {
            if (attributeData != null)
            {
                // Definitions that belong to the Melradex set may not be removed; the user is only
                // notified.
                if (attributeData.AttributeDefinition.IsMelradexAttributeDefinition)
                {
                    string messageCannotRemoveMelradexAttribute = Localization.GetLocalizedMelradexMessage(60767, "Das von Ihnen ausgewählte Attribut '{0}' kann nicht gelöscht werden. Sie können nur von Ihnen angelegte Attribute löschen. ", attributeData.AttributeDefinition.Name);
                    this.requestProvider.Notification(messageCannotRemoveMelradexAttribute);
                }
                else
                {
                    string messageDeleteRow = Localization.GetLocalizedMelradexMessage(60592, "Soll die Zeile mit dem Attributnamen '{0}' wirklich gelöscht werden?", attributeData.AttributeDefinition.Name);
                    // Removal happens only after the user answers yes.
                    if (this.requestProvider.Confirmation(messageDeleteRow, ConfirmationType.YesNo))
                    {
                        // Removing from the list raises a Remove event whose handler marks the
                        // collection modified and unhooks the item; the definition is then removed
                        // from the repository.
                        this.attributes.Remove(attributeData);
                        this.Repository.Remove(attributeData.AttributeDefinition);
                        this.IsModified = true;

                        this.OnPropertyChanged(() => this.Attributes);
                    }
                }
            }
        }

        /// <summary>
        /// Testing currently false
        /// </summary>
        bool CanAddAttributeDefinitionAction()
        {
            return false;
        }

        void AddAttributeDefinitionAction()
        {
            if (this.CanAddAttributeDefinitionAction())
            {
                string attributeDefName = string.Empty;

                // TextInput returns true only when the user confirms the dialog; in that case the
                // entered name comes back through the out parameter.
                if (this.requestProvider.TextInput(
                    Localization.GetLocalizedMelradexMessage(60799, "Eingabe einer neuen Attributdefinition"),
                    Localization.GetLocalizedMelradexMessage(60800, "Bitte geben Sie einen neuen Attributnamen ein."),
                    Localization.GetLocalizedMelradexMessage(60801, "Neuer Attributname:"),
                    out attributeDefName))
                {
                    // A notification naming the rejected text is shown when the add does not
                    // succeed.
                    if (!this.TryAddAttributedefinition(attributeDefName))
                    {
                        this.requestProvider.Notification(Localization.GetLocalizedMelradexMessage(60768, "Der Name '{0}'für diese Attributdefinition ist nicht gültig. ", attributeDefName));
                    } 
                }
            }
        }

        /// <summary>
        /// Returns true on every path shown; the definition is created with an empty string as its
        /// initial value for the parent's runtime type and is added to the repository before the
        /// item is added to the list.
        /// </summary>
        bool TryAddAttributedefinition(string newName)
        {
            bool result = false;

            object newValue = string.Empty;
            IAttributeDefinition attributeDef = this.Repository.CreateAttributeDefinition(newName, newValue, this.Parent.GetType());
            this.Repository.Add(attributeDef);
            AttributeDataViewModel newAttrData = new AttributeDataViewModel(attributeDef, newValue);
            // This add goes through the attached CollectionChanged handler and marks the
            // collection modified; the following Sort reorders the items with the handler
            // detached.
            this.Add(newAttrData);
            this.Sort();
            this.OnPropertyChanged(() => this.Attributes);

            result = true;
            return result;
        }

        void Add(AttributeDataViewModel attributeData)
        {
            // Subscribes to both the item and its definition; the matching unsubscriptions happen
            // in ResetAttributeDataViewModelCollection and in the Remove case of
            // OnAttributesCollectionChanged.
            attributeData.PropertyChanged += this.attributesChangedHandler;
            attributeData.AttributeDefinition.PropertyChanged += this.attributesChangedHandler;

            this.attributes.Add(attributeData);
        }

        /// <summary>
        /// Handles events from two kinds of sender: an IAttributeDefinition, where a name change
        /// marks the collection modified and an error change is stored under Attributes, and an
        /// AttributeDataViewModel, where the modified flag and the error are passed on.
        /// </summary>
        void OnAttributeChanged(object sender, PropertyChangedEventArgs e)
        {
            IAttributeDefinition definition = sender as IAttributeDefinition;
            if (definition != null)
            {
                if (string.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => definition.Name), StringComparison.Ordinal))
                {
                    this.IsModified = true;
                }

                if (string.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => definition.Error), StringComparison.Ordinal))
                {
                    this.DataErrorInfoBehavior.SetError(() => this.Attributes, definition.Error);
                    // Returns early after a definition's error is stored, so the item checks below
                    // are skipped for that event.
                    return;
                }
            }

            AttributeDataViewModel data = sender as AttributeDataViewModel;
            if (data != null)
            {
                if (string.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => data.IsModified), StringComparison.Ordinal))
                {
                    // OR-combined, so an item that becomes unmodified never clears the
                    // collection's flag; only Clear, Refresh and FlushToRepository reset it.
                    this.IsModified |= data.IsModified;
                }

                if (string.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => data.Error), StringComparison.Ordinal))
                {
                    // Every item reports its error under the same Attributes key, not under a key
                    // of its own.
                    this.DataErrorInfoBehavior.SetError(() => this.Attributes, data.Error);
                }
            }
        }

        /// <summary>
        /// Reset and Move events are ignored, so the clearing and refilling in Sort cannot change
        /// IsModified even while the handler is attached.
        /// </summary>
        void OnAttributesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            { 
                case NotifyCollectionChangedAction.Add:
                    this.IsModified = true;
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.IsModified = true;
                    // Removed items are unhooked here, so an item removed directly from the
                    // collection stops updating this view model.
                    foreach (AttributeDataViewModel oldItem in e.OldItems)
                    {
                        oldItem.PropertyChanged -= this.attributesChangedHandler;
                        oldItem.AttributeDefinition.PropertyChanged -= this.attributesChangedHandler;
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // A Replace only needs to be checked while the collection is still unmodified;
                    // once IsModified is true, nothing can change it here.
                    if (!this.IsModified)
                    {
                        if (e.OldItems.Count != e.NewItems.Count)
                        {
                            this.IsModified = true;
                        }
                        else
                        {
                            // Items are compared pairwise with Equals, so replacing an item with
                            // one that is equal to it, for example the same instance, leaves
                            // IsModified false.
                            for (int i = 0; i < e.NewItems.Count; i++)
                            {
                                if (!e.NewItems[i].Equals(e.OldItems[i]))
                                {
                                    this.IsModified = true;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
