/*
 * Backs an editor for one formulary item: four formula strings, the assignment kind, and the
 * material, machine and tool-group references the formulary is bound to. Formula setters swap the
 * current culture's decimal separator for a dot, write that text to the item and take the error
 * text from the item's indexer, or parse the text themselves while no item is set. Reference and
 * assignment setters all run one synchronisation step that assigns the item to its target and
 * nulls the references the chosen assignment does not use, filing every outcome as an error on
 * Material. Item changes flow back through OnItemPropertyChanged, and repository add and delete
 * events refresh the sorted choice lists until Clear unsubscribes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>
    /// Provides the view model of the formulary content
    /// </summary>
    public class FormularyContentViewModel : ItemContentViewModel<IFormulary>
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public FormularyContentViewModel()
        {
            // The formula setters call Equals on these fields before anything else, so they must
            // start as non-null strings or the first assignment would throw.
            shorteningFormula = string.Empty;
            zshorteningFormula = string.Empty;
            kfactorFormula = string.Empty;
            productionRadiusFormula = string.Empty;
            
            // Registers the nine view-model properties that the SetError calls in this class later
            // report errors under.
            DataErrorInfoBehavior.Add(() => ShorteningFormula);
            DataErrorInfoBehavior.Add(() => ZShorteningFormula);
            DataErrorInfoBehavior.Add(() => KFactorFormula);
            DataErrorInfoBehavior.Add(() => ProductionRadiusFormula);
            DataErrorInfoBehavior.Add(() => Material);
            DataErrorInfoBehavior.Add(() => Machine);
            DataErrorInfoBehavior.Add(() => ToolPistonGroup);
            DataErrorInfoBehavior.Add(() => ToolDieGroup);
            DataErrorInfoBehavior.Add(() => Assignment);

            // Each command pairs an execute action with a can-execute check; the check is only
            // re-queried when RaiseCanExecuteChanged is called, which the reference setters and
            // OnItemPropertyChanged do.
            showMaterialCommand = new DelegateCommand(
                    () => ShowMaterialAction(),
                    () => CanShowMaterialAction());
            
            showMachineCommand = new DelegateCommand(
                    () => ShowMachineAction(),
                    () => CanShowMachineAction());

            showToolPistonGroupCommand = new DelegateCommand(
                    () => ShowToolPistonGroupAction(),
                    () => CanShowToolPistonGroupAction());

            showToolDieGroupCommand = new DelegateCommand(
                    () => ShowToolDieGroupAction(),
                    () => CanShowToolDieGroupAction());

            // subscribe to added and deleted items -> must be disabled in design mode
            if (!DesignMode.IsInDesignMode)
            {
                // The handler ignores the material it receives and only notifies AllMaterials,
                // whose getter rebuilds the whole sorted list from the repository on the next
                // read.
                materialsChangedAction = m =>
                    {
                        OnPropertyChanged(() => AllMaterials);
                    };
                // The same delegate instance is stored in a field and subscribed to both the
                // delete and the add event, so Clear can unsubscribe it by reference;
                // ThreadOption.UIThread makes the notification run on the UI thread.
                EventAggregator.GetEvent<ItemDeletedEvent<IMaterial>>().Subscribe(materialsChangedAction, ThreadOption.UIThread);
                EventAggregator.GetEvent<ItemAddedEvent<IMaterial>>().Subscribe(materialsChangedAction, ThreadOption.UIThread);

                // Same pattern as for materials: any machine added or deleted makes bound views
                // re-read AllMachines.
                machinesChangedAction = m =>
                {
                    OnPropertyChanged(() => AllMachines);
                };
                EventAggregator.GetEvent<ItemDeletedEvent<IMachine>>().Subscribe(machinesChangedAction, ThreadOption.UIThread);
                EventAggregator.GetEvent<ItemAddedEvent<IMachine>>().Subscribe(machinesChangedAction, ThreadOption.UIThread);

                // Any die group added or deleted makes bound views re-read AllToolDieGroups.
                toolDieGroupsChangedAction = m =>
                {
                    OnPropertyChanged(() => AllToolDieGroups);
                };
                EventAggregator.GetEvent<ItemDeletedEvent<IToolDieGroup>>().Subscribe(toolDieGroupsChangedAction, ThreadOption.UIThread);
                EventAggregator.GetEvent<ItemAddedEvent<IToolDieGroup>>().Subscribe(toolDieGroupsChangedAction, ThreadOption.UIThread);

                // Any piston group added or deleted makes bound views re-read AllToolPistonGroups.
                toolPistonGroupsChangedAction = m =>
                {
                    OnPropertyChanged(() => AllToolPistonGroups);
                };
                EventAggregator.GetEvent<ItemDeletedEvent<IToolPistonGroup>>().Subscribe(toolPistonGroupsChangedAction, ThreadOption.UIThread);
                EventAggregator.GetEvent<ItemAddedEvent<IToolPistonGroup>>().Subscribe(toolPistonGroupsChangedAction, ThreadOption.UIThread);
            }
        }

        public override string Title
        {
            get
            {
                // Returns the localized caption, falling back to the literal text passed with the
                // message number.
                return Localization.GetLocalizedMelradexMessage(60606,"Formeln");
            }
        }

        /// <summary>
        /// Holds the formula as last assigned, which is either the user's display text or the
        /// item's dot-separated text; the getter converts it for display on every read.
        /// </summary>
        private string shorteningFormula;
        public string ShorteningFormula
        {
            get
            {
                // The stored text is shown with the current culture's decimal separator, so a
                // stored 1.5 reads as 1,5 under a culture that uses a comma.
                return ConvertToDisplayFormulary(shorteningFormula);
            }
            set
            {
                // Compares against the raw stored text, not the display form; a null value never
                // matches here, so it passes the check and is stored as an empty string.
                if (!shorteningFormula.Equals(value, StringComparison.Ordinal))
                {
                    // The name is read before the field changes so the same key is used for
                    // SetError and for the change notification at the end.
                    string propName = PropertySupport.ExtractPropertyName(() => ShorteningFormula);
                    shorteningFormula = string.IsNullOrEmpty(value) ? string.Empty : value;
                    if (HasItem)
                    {
                        // The item always receives dot-separated text, and its indexer for the
                        // Shortening property then supplies the error message shown for this
                        // field.
                        Item.Shortening = ConvertToSystemFormulary(shorteningFormula);
                        DataErrorInfoBehavior.SetError(propName, Item[PropertySupport.ExtractPropertyName(() => Item.Shortening)]);
                    }
                    else
                    {
                        // Without an item the formula is checked locally: calcResult starts empty
                        // and an empty formula is never parsed, so an empty field records an empty
                        // message.
                        string calcResult = string.Empty;
                        string propDisplayName = Localization.GetLocalizedMelradexMessage(60623, "Verkürzungsformel");
                        if (!string.IsNullOrEmpty(shorteningFormula))
                            ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryParse(ConvertToSystemFormulary(shorteningFormula), out calcResult);
                        if (string.IsNullOrEmpty(calcResult))
                        { 
                            DataErrorInfoBehavior.SetError(propName, string.Empty); 
                        }
                        else
                        {                            
                            // The error message is built from a localized template with the
                            // formula's display name and the evaluator's text filled in.
                            DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60624, "In der {0} ist folgender Fehler aufgetreten: {1}", propDisplayName, calcResult)); 
                        }
                    }

                    // Raised after the item and the error state are updated, so bindings that
                    // re-read the value see both.
                    OnPropertyChanged(propName);
                }
            }
        }

        /// <summary>
        /// Same storage rule as shorteningFormula: raw assigned text, converted for display on
        /// read.
        /// </summary>
        private string zshorteningFormula;
        public string ZShorteningFormula
        {
            get
            {
                return ConvertToDisplayFormulary(zshorteningFormula);
            }
            set
            {
                // Same flow as ShorteningFormula, writing to the item's ZShortening and using its
                // own display name in a locally built error message.
                if (!zshorteningFormula.Equals(value, StringComparison.Ordinal))
                {
                    string propName = PropertySupport.ExtractPropertyName(() => ZShorteningFormula);
                    zshorteningFormula = string.IsNullOrEmpty(value) ? string.Empty : value;
                    if (HasItem)
                    {
                        // The item gets the dot-separated form; its indexer for ZShortening
                        // supplies the resulting error text.
                        Item.ZShortening = ConvertToSystemFormulary(zshorteningFormula);
                        DataErrorInfoBehavior.SetError(propName, Item[PropertySupport.ExtractPropertyName(() => Item.ZShortening)]);
                    }
                    else
                    {
                        // Without an item an empty formula is not parsed and leaves an empty
                        // message; otherwise the evaluator's output decides.
                        string calcResult = string.Empty;
                        string propDisplayName = Localization.GetLocalizedMelradexMessage(60625, "Z-Verkürzungsformel");
                        if (!string.IsNullOrEmpty(zshorteningFormula))
                            ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryParse(ConvertToSystemFormulary(zshorteningFormula), out calcResult);
                        if (string.IsNullOrEmpty(calcResult))
                        { 
                            DataErrorInfoBehavior.SetError(propName, string.Empty); 
                        }
                        else
                        {                            
                            DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60624, "In der {0} ist folgender Fehler aufgetreten: {1}", propDisplayName, calcResult)); 
                        }                        
                    }

                    OnPropertyChanged(propName);

                }
            }
        }

        /// <summary>
        /// Same storage rule as shorteningFormula, for the K-factor formula.
        /// </summary>
        private string kfactorFormula;
        public string KFactorFormula
        {
            get
            {
                return ConvertToDisplayFormulary(kfactorFormula);
            }
            set
            {
                // Same flow as ShorteningFormula, targeting the item's KFactor property.
                if (!kfactorFormula.Equals(value, StringComparison.Ordinal))
                {
                    string propName = PropertySupport.ExtractPropertyName(() => KFactorFormula);
                    kfactorFormula = string.IsNullOrEmpty(value) ? string.Empty : value;
                    if (HasItem)
                    {
                        // The indexer is queried with the item's KFactor property name, so the
                        // message reflects the item's own validation of the converted text.
                        Item.KFactor = ConvertToSystemFormulary(kfactorFormula);
                        DataErrorInfoBehavior.SetError(propName, Item[PropertySupport.ExtractPropertyName(() => Item.KFactor)]);
                    }
                    else
                    {
                        // Without an item an empty K-factor formula is not parsed and records an
                        // empty message.
                        string calcResult = string.Empty;
                        string propDisplayName = Localization.GetLocalizedMelradexMessage(60626, "K-Faktorformel");
                        if (!string.IsNullOrEmpty(kfactorFormula))
                            ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryParse(ConvertToSystemFormulary(kfactorFormula), out calcResult);
                        if (string.IsNullOrEmpty(calcResult))
                        { 
                            DataErrorInfoBehavior.SetError(propName, string.Empty); 
                        }
                        else
                        {                            
                            DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60624, "In der {0} ist folgender Fehler aufgetreten: {1}", propDisplayName, calcResult)); 
                        }                        
                    }

                    OnPropertyChanged(propName);
                }
            }
        }

        /// <summary>
        /// Same storage rule as shorteningFormula, for the production radius formula.
        /// </summary>
        private string productionRadiusFormula;
        public string ProductionRadiusFormula
        {
            get
            {
                return ConvertToDisplayFormulary(productionRadiusFormula);
            }
            set
            {
                // Same flow as ShorteningFormula, targeting the item's ProductionRadius property.
                if (!productionRadiusFormula.Equals(value, StringComparison.Ordinal))
                {
                    string propName = PropertySupport.ExtractPropertyName(() => ProductionRadiusFormula);
                    productionRadiusFormula = string.IsNullOrEmpty(value) ? string.Empty : value;
                    if (HasItem)
                    {
                        // The item receives the dot-separated text; its indexer for
                        // ProductionRadius then gives the error to show.
                        Item.ProductionRadius = ConvertToSystemFormulary(productionRadiusFormula);
                        DataErrorInfoBehavior.SetError(propName, Item[PropertySupport.ExtractPropertyName(() => Item.ProductionRadius)]);
                    }
                    else
                    {
                        // Without an item an empty production radius formula is not parsed and
                        // records an empty message.
                        string calcResult = string.Empty;
                        string propDisplayName = Localization.GetLocalizedMelradexMessage(60627, "Fertigungsradiusformel");
                        if (!string.IsNullOrEmpty(productionRadiusFormula))
                            ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryParse(ConvertToSystemFormulary(productionRadiusFormula), out calcResult);
                        if (string.IsNullOrEmpty(calcResult))
                        { 
                            DataErrorInfoBehavior.SetError(propName, string.Empty); 
                        }
                        else
                        {                            
                            DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60624, "In der {0} ist folgender Fehler aufgetreten: {1}", propDisplayName, calcResult)); 
                        }                        
                    }

                    OnPropertyChanged(propName);
                }
            }
        }


        /// <summary>
        /// Decides which references SyncronisizeFormularyReferenceSettings uses and which ones it
        /// nulls.
        /// </summary>
        private FormularyAssignment assignment;
        public FormularyAssignment Assignment
        {
            get
            {
                return assignment;
            }
            set
            {
                if (assignment != value)
                {
                    assignment = value;
                    // Changing the assignment re-runs the synchronisation before notifying, so the
                    // cleared references and the new error state are already in place when the
                    // view re-reads.
                    SyncronisizeFormularyReferenceSettings();
                    OnPropertyChanged(() => Assignment);
                }
            }
        }


        /// <summary>
        /// True only while SetNewItem with explicit references assigns them; only then do the
        /// Machine, Material and tool-group setters raise PropertyChanged themselves.
        /// </summary>
        private bool canExecuteOnPropertyChanged;
        
        private IMachine machine;
        public IMachine Machine
        {
            get
            {
                return machine;
            }
            set
            {
                if (machine != value)
                {
                    // The field is written before synchronising because the synchronisation reads
                    // machine and may pass it to the item.
                    machine = value;
                    SyncronisizeFormularyReferenceSettings();
                    // Outside the window opened by SetNewItem this setter raises no
                    // PropertyChanged for Machine.
                    if (canExecuteOnPropertyChanged)
                        OnPropertyChanged(() => Machine);
                    // Always refreshes the show command, since its can-execute result depends on
                    // the selected machine.
                    showMachineCommand.RaiseCanExecuteChanged();
                }
            }
        }
    
        private IToolPistonGroup toolPistonGroup;
        public IToolPistonGroup ToolPistonGroup
        {
            get
            {
                return toolPistonGroup;

            }
            set
            {
                if (toolPistonGroup != value)
                {
                    // Written before synchronising so a tool-group-combination assignment sees the
                    // new piston group.
                    toolPistonGroup = value;
                    SyncronisizeFormularyReferenceSettings();
                    // Only notifies during the window opened by SetNewItem with explicit
                    // references.
                    if (canExecuteOnPropertyChanged)
                    {
                        OnPropertyChanged(() => ToolPistonGroup);
                    }

                    showToolPistonGroupCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private IToolDieGroup toolDieGroup;
        public IToolDieGroup ToolDieGroup
        {
            get
            {
                return toolDieGroup;
            }
            set
            {
                if (toolDieGroup != value)
                {
                    // Written before synchronising so a tool-group-combination assignment sees the
                    // new die group.
                    toolDieGroup = value;
                    SyncronisizeFormularyReferenceSettings();
                    // Only notifies during the window opened by SetNewItem with explicit
                    // references.
                    if (canExecuteOnPropertyChanged)
                    {
                        OnPropertyChanged(() => ToolDieGroup);
                    }

                    showToolDieGroupCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private IMaterial material;
        public IMaterial Material
        {
            get
            {
                return material;
            }
            set
            {
                if (material != value)
                {
                    // Setting Material to null makes the synchronisation record the
                    // required-material error and null the references the current assignment does
                    // not use.
                    material = value;
                    SyncronisizeFormularyReferenceSettings();
                    // Only notifies during the window opened by SetNewItem with explicit
                    // references.
                    if (canExecuteOnPropertyChanged)
                    {
                        OnPropertyChanged(() => Material);
                    }

                    showMaterialCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICollection<IMachine> AllMachines
        {
            get
            {
                // Builds a new list from the repository on every read and sorts it by Name with
                // culture-aware comparison; a null name sorts before any text.
                List<IMachine> result = Repository.GetMachines().ToList();
                result.Sort((a, b) => { return string.Compare(a.Name, b.Name); } );
                return result;
            }
        }

        public ICollection<IMaterial> AllMaterials
        {
            get
            {
                // Fresh, name-sorted copy of the repository's materials on every read, so raising
                // a change for this property is enough to show added or deleted materials.
                List<IMaterial> result = Repository.GetMaterials().ToList();
                result.Sort((a, b) => { return string.Compare(a.Name, b.Name); });
                return result;
            }
        }

        public ICollection<IToolDieGroup> AllToolDieGroups
        {
            get
            {
                // Fresh, name-sorted copy of the repository's die groups on every read.
                List<IToolDieGroup> result = Repository.GetToolDieGroups().ToList();
                result.Sort((a, b) => { return string.Compare(a.Name, b.Name); });
                return result;
            }
        }

        public ICollection<IToolPistonGroup> AllToolPistonGroups
        {
            get
            {
                // Fresh, name-sorted copy of the repository's piston groups on every read.
                List<IToolPistonGroup> result = Repository.GetToolPistonGroups().ToList();
                result.Sort((a, b) => { return string.Compare(a.Name, b.Name); });
                return result;
            }
        }

        /// <summary>
        /// Converts display text to the stored form by replacing each current-culture decimal
        /// separator with a dot; with a comma separator 1,5*t becomes 1.5*t, and with a dot
        /// separator the text is unchanged.
        /// </summary>
        private static string ConvertToSystemFormulary(string formulary)
        {
            string result = formulary;
            string decimalSeperatorCurrentCulture = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            result = result.Replace(decimalSeperatorCurrentCulture, ".");
            return result;
        }

        /// <summary>
        /// Inverse of ConvertToSystemFormulary: each dot becomes the current culture's decimal
        /// separator, so 1.5*t is shown as 1,5*t under a comma culture.
        /// </summary>
        private static string ConvertToDisplayFormulary(string formulary)
        {
            string result = formulary;
            string decimalSeperatorCurrentCulture = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            result = result.Replace(".", decimalSeperatorCurrentCulture);
            return result;
        }

        /// <summary>
        /// After the base clear, removes all eight subscriptions; Unsubscribe matches by delegate,
        /// which is why the same stored handler instances are passed here.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EventAggregator.GetEvent<ItemDeletedEvent<IMaterial>>().Unsubscribe(materialsChangedAction);
            EventAggregator.GetEvent<ItemAddedEvent<IMaterial>>().Unsubscribe(materialsChangedAction);
            EventAggregator.GetEvent<ItemDeletedEvent<IMachine>>().Unsubscribe(machinesChangedAction);
            EventAggregator.GetEvent<ItemAddedEvent<IMachine>>().Unsubscribe(machinesChangedAction);
            EventAggregator.GetEvent<ItemDeletedEvent<IToolDieGroup>>().Unsubscribe(toolDieGroupsChangedAction);
            EventAggregator.GetEvent<ItemAddedEvent<IToolDieGroup>>().Unsubscribe(toolDieGroupsChangedAction);
            EventAggregator.GetEvent<ItemDeletedEvent<IToolPistonGroup>>().Unsubscribe(toolPistonGroupsChangedAction);
            EventAggregator.GetEvent<ItemAddedEvent<IToolPistonGroup>>().Unsubscribe(toolPistonGroupsChangedAction);
        }

        public override void SetItem(IFormulary item)
        {
            base.SetItem(item);
        }

        /// <summary>
        /// Creates a formulary in the repository, makes it the edited item and defaults its
        /// assignment to Material.
        /// </summary>
        public void SetNewItem()
        {
            IFormulary newItem = Repository.CreateFormulary();
            Repository.Add(newItem);
            base.SetNewItem(newItem);
            this.Assignment = FormularyAssignment.Material;
        }
        /// <summary>
        /// Starts a new formulary with an explicit assignment and references;
        /// FormularyAssignment.None keeps the default Material assignment set by the parameterless
        /// overload.
        /// </summary>
        public void SetNewItem(FormularyAssignment assignment, IMaterial newMaterial, IMachine newMachine, IToolPistonGroup newToolPistonGroup, IToolDieGroup newToolDieGroup)
        {
            SetNewItem();
            if (assignment != FormularyAssignment.None)
                Assignment = assignment;

            // Opens the window in which the reference setters raise their own change
            // notifications.
            canExecuteOnPropertyChanged = true;
            // Material is assigned first: while it is null each synchronisation takes the
            // null-material branch and may null the other references, so with a Material
            // assignment a machine set earlier would be wiped.
            Material = newMaterial;
            Machine = newMachine;              
            ToolPistonGroup = newToolPistonGroup; 
            ToolDieGroup = newToolDieGroup;
            // Closes the window again so later edits of the references do not notify from their
            // setters.
            canExecuteOnPropertyChanged = false;
        }

        /// <summary>
        /// Copies an existing formulary, adds the copy to the repository and edits it; an
        /// assignment of None on the source becomes Material on the copy.
        /// </summary>
        public void SetNewItemCopy(IFormulary item)
        {
            IFormulary newItem = item.Copy();
            Repository.Add(newItem);
            base.SetNewItem(newItem);
            if (item.Assignment != FormularyAssignment.None)
                Assignment = item.Assignment;
            else
                Assignment = FormularyAssignment.Material;
            
            // Each of these setters re-runs the synchronisation with the chosen assignment, which
            // can null references that assignment does not use.
            Machine = item.Machine;
            ToolPistonGroup = item.ToolPistonGroup;
            ToolDieGroup = item.ToolDieGroup;
        }

        /// <summary>
        /// Loads every view-model value from a newly set item by replaying a change of each item
        /// property, then makes the views re-read the four choice lists.
        /// </summary>
        protected override void OnSetPropertiesFromItem()
        {
            if (this.HasItem)
            {
                // Formulas go through their public setters, so each is written back to the item in
                // dot-separated form and gets its error from the item's indexer.
                OnItemPropertyChanged(() => Item.Shortening);
                OnItemPropertyChanged(() => Item.ZShortening);
                OnItemPropertyChanged(() => Item.KFactor);
                OnItemPropertyChanged(() => Item.ProductionRadius);
                // References and the assignment are copied into fields directly by
                // OnItemPropertyChanged, without running the synchronisation.
                OnItemPropertyChanged(() => Item.Material);
                OnItemPropertyChanged(() => Item.Machine);
                OnItemPropertyChanged(() => Item.ToolDieGroup);
                OnItemPropertyChanged(() => Item.ToolPistonGroup);
                OnItemPropertyChanged(() => Item.Assignment);

                OnPropertyChanged(() => AllMaterials);
                OnPropertyChanged(() => AllMachines);
                OnPropertyChanged(() => AllToolPistonGroups);
                OnPropertyChanged(() => AllToolDieGroups);
            }
        }

        /// <summary>
        /// Routes one changed item property to the matching view-model value; names are compared
        /// ordinally against names taken from the item's property expressions.
        /// </summary>
        protected  override void OnItemPropertyChanged(string itemPropertyName)
        {
            string propName = PropertySupport.ExtractPropertyName(() => Item.Shortening);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
                ShorteningFormula = Item.Shortening;

            propName = PropertySupport.ExtractPropertyName(() => Item.ZShortening);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
                ZShorteningFormula = Item.ZShortening;

            propName = PropertySupport.ExtractPropertyName(() => Item.KFactor);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
                KFactorFormula = Item.KFactor;

            propName = PropertySupport.ExtractPropertyName(() => Item.ProductionRadius);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
                ProductionRadiusFormula = Item.ProductionRadius;

            propName = PropertySupport.ExtractPropertyName(() => Item.Material);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
            {
                // The field is written directly to skip the setter's synchronisation; the item's
                // indexer supplies the error, then the view and the show command are refreshed.
                material = Item.Material;
                this.DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Material), Item[propName]);
                OnPropertyChanged(() => Material);
                showMaterialCommand.RaiseCanExecuteChanged();
            }

            propName = PropertySupport.ExtractPropertyName(() => Item.Machine);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
            {
                // Same as for Material: copy into the field, take the item's error for Machine,
                // notify and refresh the command.
                machine = Item.Machine;
                this.DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Machine), Item[propName]);
                OnPropertyChanged(() => Machine);
                showMachineCommand.RaiseCanExecuteChanged();
            }

            propName = PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
            {
                // Copies the item's piston group without synchronising and refreshes its command.
                toolPistonGroup = Item.ToolPistonGroup;
                this.DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => ToolPistonGroup), Item[propName]);
                OnPropertyChanged(() => ToolPistonGroup);
                showToolPistonGroupCommand.RaiseCanExecuteChanged();
            }

            propName = PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
            {
                // Copies the item's die group without synchronising and refreshes its command.
                toolDieGroup = Item.ToolDieGroup;
                this.DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => ToolDieGroup), Item[propName]);
                OnPropertyChanged(() => ToolDieGroup);
                showToolDieGroupCommand.RaiseCanExecuteChanged();
            }

            propName = PropertySupport.ExtractPropertyName(() => Item.Assignment);
            if (itemPropertyName.Equals(propName, StringComparison.Ordinal))
            {
                // The assignment is copied directly as well, so a change reported by the item does
                // not clear any references here.
                assignment = Item.Assignment;
                this.DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Assignment), Item[propName]);
                OnPropertyChanged(() => Assignment);
            }

            // The base handler runs after every mapped value is updated.
            base.OnItemPropertyChanged(itemPropertyName);
        }

        /// <summary>
        /// Assigns the item to its target according to Assignment and nulls the references that
        /// assignment does not use; every message, whichever reference is missing, is filed under
        /// Material.
        /// </summary>
        private void SyncronisizeFormularyReferenceSettings()
        {
            string propName = PropertySupport.ExtractPropertyName(() => Material);
            // The previous Material message is cleared first, so only the outcome of this run
            // remains.
            DataErrorInfoBehavior.SetError(propName, string.Empty);
            if (this.Material == null)
            {
                this.DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60628, "Der Werkstoff muss festgelegt werden."));
                // With no material the item is not assigned at all, but references unused by the
                // current assignment are still nulled.
                SetForeignkeyPropertiesToNull(this.Assignment);
                return;
            }

            if (this.HasItem)
            {
                string tryAssignResult = string.Empty;
                switch (Assignment)
                {
                    case FormularyAssignment.Material:
                        // A Material assignment needs only the material; the item's attempt
                        // reports its outcome text, which becomes the Material error.
                        Item.TryAssignToMaterial(material, ApplicationSettings.UnitSystemType, out tryAssignResult);
                        this.DataErrorInfoBehavior.SetError(propName, tryAssignResult);
                        SetForeignkeyPropertiesToNull(FormularyAssignment.Material);
                        break;
                    case FormularyAssignment.Machine:
                        // A Machine assignment needs a machine as well; without one a localized
                        // message is set and the item is left unassigned.
                        if (Machine == null)
                        {
                            this.DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60630, "Die Machine muss im festgelegt sein."));
                        }
                        else
                        {
                            Item.TryAssignToMachine(material, machine, ApplicationSettings.UnitSystemType, out tryAssignResult);
                            this.DataErrorInfoBehavior.SetError(propName, tryAssignResult);
                        }
                        // Runs whether or not the assignment succeeded, so both tool groups are
                        // nulled under a Machine assignment.
                        SetForeignkeyPropertiesToNull(FormularyAssignment.Machine);
                        break;
                    case FormularyAssignment.ToolGroupCombination:
                        // A tool group combination needs both groups; if either is null nothing is
                        // assigned and a message is recorded.
                        if ((ToolPistonGroup == null) || (ToolDieGroup == null))
                        {
                            this.DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60631, "Es muss das Oberwerkzeug und Unterwerkzeug festgelegt sein."));
                        }
                        else
                        {
                            Item.TryAssignToToolGroupCombination(material, toolPistonGroup, toolDieGroup, ApplicationSettings.UnitSystemType, out tryAssignResult);
                            this.DataErrorInfoBehavior.SetError(propName, tryAssignResult);
                        }
                        SetForeignkeyPropertiesToNull(FormularyAssignment.ToolGroupCombination);
                        break;
                    // Any other assignment, such as None, assigns nothing and nulls nothing.
                    default:
                        break;
                }
            }
            else
            {
                // Without an item only a localized message on Material is recorded.
                this.DataErrorInfoBehavior.SetError(propName, Localization.GetLocalizedMelradexMessage(60632, "Der Datensatz kann nicht in der Datenbank gespeichert werden."));
            }
        }

        /// <summary>
        /// Nulls the backing fields of references unused by the given assignment and notifies each
        /// one; writing the fields instead of the setters keeps this from re-entering the
        /// synchronisation.
        /// </summary>
        private void SetForeignkeyPropertiesToNull(FormularyAssignment assignment)
        {
            // Without an item nothing is nulled.
            if (HasItem)
            {
                switch (assignment)
                {
                    // A Material assignment uses no other reference, so the machine and both tool
                    // groups are nulled.
                    case FormularyAssignment.Material:
                        this.toolPistonGroup = null;
                        OnPropertyChanged(() => ToolPistonGroup);
                        this.toolDieGroup = null;
                        OnPropertyChanged(() => ToolDieGroup);
                        this.machine = null;
                        OnPropertyChanged(() => Machine);
                        break;
                    case FormularyAssignment.Machine:
                        this.toolPistonGroup = null;
                        OnPropertyChanged(() => ToolPistonGroup);
                        this.toolDieGroup = null;
                        OnPropertyChanged(() => ToolDieGroup);
                        break;
                    // A tool group combination keeps both groups and nulls only the machine.
                    case FormularyAssignment.ToolGroupCombination:
                        this.machine = null;
                        OnPropertyChanged(() => Machine);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Kept so Clear can unsubscribe the exact delegate passed to both material events; it
        /// stays null in design mode.
        /// </summary>
        private readonly Action<IMaterial> materialsChangedAction;

        #region ShowMaterialCommand
        private readonly DelegateCommand showMaterialCommand;
        public ICommand ShowMaterialCommand
        {
            get
            {
                return showMaterialCommand;
            }
        }

        /// <summary>
        /// Without an item the command is disabled; with one it is enabled when the item already
        /// has a material, otherwise only when the selected material is one of the repository's
        /// materials.
        /// </summary>
        private bool CanShowMaterialAction()
        {
            bool result = false;
            if (this.HasItem)
            {
                if (Item.Material != null)
                    result = true;
                else
                    result = Repository.GetMaterials().Contains(Material);
            }
            return result;
        }

        private void ShowMaterialAction()
        {
            // The check is repeated because Execute can be called without consulting CanExecute
            // first.
            if (CanShowMaterialAction())
            {
                if (this.HasItem)
                {
                    // Publishes the view model's selected material, not the item's, on the
                    // ShowItemEvent obtained through the service locator.
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowItemEvent<IMaterial>>().Publish(this.Material);
                }
            }
        }
        #endregion

        /// <summary>
        /// Kept so Clear can unsubscribe the exact delegate passed to both machine events.
        /// </summary>
        private readonly Action<IMachine> machinesChangedAction;

        #region ShowMachineCommand
        private readonly DelegateCommand showMachineCommand;
        public ICommand ShowMachineCommand
        {
            get
            {
                return showMachineCommand;
            }
        }

        /// <summary>
        /// Enabled only with an item: true when the item has a machine, otherwise when the selected
        /// machine is in the repository.
        /// </summary>
        private bool CanShowMachineAction()
        {
            bool result = false;
            if (this.HasItem)
            {
                if (Item.Machine != null)
                    result = true;
                else
                    result = Repository.GetMachines().Contains(Machine);
            }
            return result;
        }

        private void ShowMachineAction()
        {
            if (CanShowMachineAction())
            {
                if (this.HasItem)
                {
                    // Publishes the view model's selected machine on the ShowItemEvent for
                    // machines.
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowItemEvent<IMachine>>().Publish(this.Machine);
                }
            }
        }
        #endregion

        /// <summary>
        /// Kept so Clear can unsubscribe the exact delegate passed to both piston-group events.
        /// </summary>
        private readonly Action<IToolPistonGroup> toolPistonGroupsChangedAction;

        #region ShowToolPistonGroupCommand
        private readonly DelegateCommand showToolPistonGroupCommand;
        public ICommand ShowToolPistonGroupCommand
        {
            get
            {
                return showToolPistonGroupCommand;
            }
        }

        /// <summary>
        /// Enabled only with an item: true when the item has a piston group, otherwise when the
        /// selected group is in the repository.
        /// </summary>
        private bool CanShowToolPistonGroupAction()
        {
            bool result = false;
            if (this.HasItem)
            {
                if (Item.ToolPistonGroup != null)
                    result = true;
                else
                    result = Repository.GetToolPistonGroups().Contains(ToolPistonGroup);
            }
            return result;
        }

        private void ShowToolPistonGroupAction()
        {
            if (CanShowToolPistonGroupAction())
            {
                if (this.HasItem)
                {
                    // Publishes the view model's selected piston group on the ShowItemEvent for
                    // piston groups.
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowItemEvent<IToolPistonGroup>>().Publish(this.ToolPistonGroup);
                }
            }
        }
        #endregion

        /// <summary>
        /// Kept so Clear can unsubscribe the exact delegate passed to both die-group events.
        /// </summary>
        private readonly Action<IToolDieGroup> toolDieGroupsChangedAction;

        #region ShowToolDieGroupCommand
        private readonly DelegateCommand showToolDieGroupCommand;
        public ICommand ShowToolDieGroupCommand
        {
            get
            {
                return showToolDieGroupCommand;
            }
        }

        /// <summary>
        /// Enabled only with an item: true when the item has a die group, otherwise when the
        /// selected group is in the repository.
        /// </summary>
        private bool CanShowToolDieGroupAction()
        {
            bool result = false;
            if (this.HasItem)
            {
                if (Item.ToolDieGroup != null)
                    result = true;
                else
                    result = Repository.GetToolDieGroups().Contains(ToolDieGroup);
            }
            return result;
        }

        private void ShowToolDieGroupAction()
        {
            if (CanShowToolDieGroupAction())
            {
                if (this.HasItem)
                {
                    // Publishes the view model's selected die group on the ShowItemEvent for die
                    // groups.
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowItemEvent<IToolDieGroup>>().Publish(this.ToolDieGroup);
                }
            }
        }
        #endregion
    }
}
