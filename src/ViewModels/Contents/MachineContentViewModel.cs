/*
 * Backs the editing view for a single machine. It exposes the machine's name and default flag as
 * validated property view models, and offers commands that publish add-requests for bendings,
 * formularies and tools on the shared event aggregator. Four child collections are built once in
 * the constructor, each with a filter that reads the current item whenever it runs.
 * OnSetPropertiesFromItem rebinds everything to the loaded machine and gives every listed tool a
 * checkbox behavior tied to the machine's tool list. Collection-change handlers give the same
 * behavior to tools added later. Clear detaches the handlers that the constructor attached.
 */
#region Using Directives

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>MachineContentViewModel class.</summary>
    public class MachineContentViewModel : ItemContentViewModel<IMachine>
    {
        #region Fields

        /// <summary>
        /// The name-change handler is kept in a field so that Clear can detach the same delegate
        /// that the constructor attached.
        /// </summary>
        private readonly PropertyChangedEventHandler namePropertyChangedHandler;

        // Commands
        private readonly DelegateCommand addMachineBendingCommand;
        /// <summary>
        /// These two commands are created in the constructor, so OnEditEnabledChanged can notify
        /// them without a null check.
        /// </summary>
        private readonly DelegateCommand addMachineFormularyCommand;

        // Collections
        private readonly MachineBendingsCollectionViewModel machineBendingsCollectionViewModel;
        /// <summary>
        /// The bending and formulary collections load from the repository and are narrowed by
        /// filters that keep only entries whose Machine is the current item.
        /// </summary>
        private readonly MachineFormulariesCollectionViewModel machineFormulariesCollectionViewModel;
        /// <summary>
        /// Tool pistons and tool dies are listed from the whole repository. A filter that reads the
        /// machine's tool list marks which of them belong to the machine.
        /// </summary>
        private readonly ToolPistonNamesCollectionViewModel toolPistons;
        private readonly ToolDieNamesCollectionViewModel toolDies;

        // Event handlers for Collections
        private NotifyCollectionChangedEventHandler toolPistonsHandler;
        /// <summary>
        /// Handlers for the two tool collections, kept in fields so that UpdateToolPistons,
        /// UpdateToolDies and Clear can detach and reattach the same delegates.
        /// </summary>
        private NotifyCollectionChangedEventHandler toolDiesHandler;

        /// <summary>
        /// The four tool-related commands start as null and are created on first access of their
        /// properties, which is why OnEditEnabledChanged checks each one before raising.
        /// </summary>
        private DelegateCommand addToolPistonCommand;
        private DelegateCommand addToolDieCommand;
        private DelegateCommand showSelectedToolPistonListCommand;
        private DelegateCommand showSelectedToolDieListCommand;

        #endregion Fields

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="MachineContentViewModel"/> class.</summary>
        public MachineContentViewModel()
        {
            // properties
            NameViewModel = new NamePropertyViewModel
            {
                AllowedStringCharacteristics = StringCharacteristics.ValidName,
                AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
            };
            // From here on, every change to the name property view model reaches
            // OnChangeToolListName, which renames the machine's tool list.
            this.namePropertyChangedHandler = this.OnChangeToolListName;
            this.NameViewModel.PropertyChanged += this.namePropertyChangedHandler;

            this.IsDefaultMachineViewModel = new BoolPropertyViewModel();
            // Registering both property view models with the error behavior makes their validation
            // errors part of this content's error information.
            this.DataErrorInfoBehavior.Add(this.NameViewModel, () => this.NameViewModel);
            this.DataErrorInfoBehavior.Add(this.IsDefaultMachineViewModel, () => this.IsDefaultMachineViewModel);

            // commands
            this.addMachineBendingCommand = new DelegateCommand(this.AddMachineBendingAction, this.CanAddMachineBendingAction);
            // All four command pairs use the same rule for CanExecute: an item must be loaded and
            // editing must be enabled.
            this.addMachineFormularyCommand = new DelegateCommand(this.AddMachineFormularyAction, this.CanAddMachineFormularyAction);

            // collections
            this.machineBendingsCollectionViewModel = new MachineBendingsCollectionViewModel(() => Repository.GetMachineBendings());
            // The filters call HasItem and Item each time they run, not at construction. They
            // therefore follow whatever machine is loaded and reject every entry while none is.
            this.machineBendingsCollectionViewModel.ItemFilter = (item) => this.HasItem && this.Item == item.Machine;
            this.machineFormulariesCollectionViewModel = new MachineFormulariesCollectionViewModel(() => Repository.GetMachineFormularies());
            this.machineFormulariesCollectionViewModel.ItemFilter = (item) => this.HasItem && this.Item == item.Machine;

            // ToolPiston and ToolDie
            this.toolPistons = new ToolPistonNamesCollectionViewModel(() => Repository.GetToolPistons());
            this.toolPistons.ShowItemsOnly = true; // Only items of all tool are of interest
            // Both the null check on ToolList and the HasItem check come before the dereference. A
            // machine without a tool list therefore matches no piston instead of throwing.
            this.toolPistons.ItemFilter = (item) => this.HasItem && (this.Item.ToolList != null) && this.Item.ToolList.ToolPistons.Contains(item);

            this.toolDies = new ToolDieNamesCollectionViewModel(() => Repository.GetToolDies());
            this.toolDies.ShowItemsOnly = true; // Only items of all tool are of interest
            // This is the same rule as the piston filter, but the membership test uses the tool
            // list's ToolDies.
            this.toolDies.ItemFilter = (item) => this.HasItem && (this.Item.ToolList != null) && this.Item.ToolList.ToolDies.Contains(item);

            // Set the event handlers that assign the tool list behavior to newly added tools
            this.toolPistonsHandler = this.UpdateToolPistons;
            // This handler runs for tools added to the collection after the initial load and
            // attaches the tool-list checkbox behavior to them.
            this.toolPistons.Items.CollectionChanged += this.toolPistonsHandler;
            this.toolDiesHandler = this.UpdateToolDies;
            this.toolDies.Items.CollectionChanged += this.toolDiesHandler;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Title of this content.</summary>
        /// <value>Title of this content.</value>
        public override string Title
        {
            // The title is looked up by message id, and the given text serves as the fallback.
            get { return Localization.GetLocalizedMelradexMessage(60633, "Maschine"); }
        }

        /// <summary>NameViewModel property.</summary>
        /// <value>NameViewModel property value.</value>
        public virtual NamePropertyViewModel NameViewModel { get; private set; }

        /// <summary>IsDefaultMachineViewModel property.</summary>
        /// <value>IsDefaultMachineViewModel property value.</value>
        public virtual BoolPropertyViewModel IsDefaultMachineViewModel { get; private set; }

        /// <summary>AllMachineTypeNames property.</summary>
        /// <value>AllMachineTypeNames property value.</value>
        public ICollection<string> AllMachineTypeNames
        {
            get 
            {
                // A fresh list is built on every read, so callers may change the result without
                // affecting later reads.
                List<string> machineTypeNames = new List<string>();

                foreach (var enumValue in System.Enum.GetValues(typeof(MachineBendType)))
                {
                    // Each enum value is turned into its display string by the shared converter.
                    // The list therefore has one entry per value that Enum.GetValues returns.
                    machineTypeNames.Add(Infrastructure.BaseClasses.Convert.ConvertToString((MachineBendType)enumValue));
                }
                // The list is sorted by display string, not by enum order. A value declared last
                // can therefore appear first.
                machineTypeNames.Sort();
                return machineTypeNames;
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>Command AddMachineBendingCommand</summary>
        /// <value>DelegateCommand</value>
        /// <value>(Command to add a new MachineBending)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand AddMachineBendingCommand
        {
            get
            {
                // The command is created in the constructor, so this getter never returns null.
                return this.addMachineBendingCommand;
            }
        }

        /// <summary>Command AddMachineFormularyCommand</summary>
        /// <value>DelegateCommand</value>
        /// <value>(Command to add a new MachineFormulary)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand AddMachineFormularyCommand
        {
            get
            {
                return this.addMachineFormularyCommand;
            }
        }

        /// <summary>Command AddToolPistonCommand</summary>
        /// <value>ICommand</value>
        /// <value>(Command to add a new Tool)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand AddToolPistonCommand
        {
            get 
            {
                if (this.addToolPistonCommand == null)
                {
                    // The command is created on the first read. Until then OnEditEnabledChanged
                    // has nothing to notify for it.
                    this.addToolPistonCommand = new DelegateCommand(this.AddToolPistonAction, this.CanAddToolPistonAction);
                }
                return this.addToolPistonCommand;
            }
        }

        /// <summary>Command AddToolDieCommand</summary>
        /// <value>ICommand</value>
        /// <value>(Command to add a new Tool)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand AddToolDieCommand
        {
            get 
            {
                if (this.addToolDieCommand == null)
                {
                    this.addToolDieCommand = new DelegateCommand(this.AddToolDieAction, this.CanAddToolDieAction);
                }
                return this.addToolDieCommand;
            }
        }

        /// <summary>Command ShowSelectedToolPistonListCollectionCommand</summary>
        /// <value>DelegateCommand</value>
        /// <value>(Command to show only the assigned tool pistons)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand ShowSelectedToolPistonListCollectionCommand
        {
            get 
            {
                if (this.showSelectedToolPistonListCommand == null)
                {
                    // Executing this command toggles the filter on the piston collection,
                    // switching between all pistons and only those assigned.
                    this.showSelectedToolPistonListCommand = new DelegateCommand(this.ShowSelectedToolPistonListCollection, this.CanShowSelectedToolPistonListCollection);
                }
                return this.showSelectedToolPistonListCommand; 
            }
        }

        /// <summary>Command ShowSelectedToolDieListCollectionCommand</summary>
        /// <value>DelegateCommand</value>
        /// <value>(Command to show only the assigned tool dies)</value>
        /// <exception cref="None">No exceptions to handle.</exception>
        public ICommand ShowSelectedToolDieListCollectionCommand
        {
            get 
            {
                if (this.showSelectedToolDieListCommand == null)
                {
                    this.showSelectedToolDieListCommand = new DelegateCommand(this.ShowSelectedToolDieListCollection, this.CanShowSelectedToolDieListCollection);
                }
                return this.showSelectedToolDieListCommand; 
            }
        }

        #endregion Commands

        #region Collections

        /// <summary>MachineBendingsCollection property.</summary>
        /// <value>MachineBendingsCollection property value.</value>
        public MachineBendingsCollectionViewModel MachineBendingsCollection
        {
            get
            {
                // Without a loaded machine this returns null instead of the collection. Bindings
                // then receive no collection, and an empty collection is not shown.
                if (this.HasItem)
                {
                    return this.machineBendingsCollectionViewModel;
                }
                return null;
            }
        }

        /// <summary>MachineFormulariesCollectionViewModel property.</summary>
        /// <value>MachineFormulariesCollectionViewModel property value.</value>
        public MachineFormulariesCollectionViewModel MachineFormulariesCollectionViewModel
        {
            get
            {
                if (this.HasItem)
                {
                    return this.machineFormulariesCollectionViewModel;
                }
                return null;
            }
        }

        /// <summary>ToolPistonNamesCollectionViewModel property.</summary>
        /// <value>ToolPistonNamesCollectionViewModel property value.</value>
        public ToolPistonNamesCollectionViewModel ToolPistonNamesCollectionViewModel
        {
            get
            {
                if (this.HasItem)
                {
                    return this.toolPistons;
                }
                return null;
            }
        }

        /// <summary>ToolDieNamesCollectionViewModel property.</summary>
        /// <value>ToolDieNamesCollectionViewModel property value.</value>
        public ToolDieNamesCollectionViewModel ToolDieNamesCollectionViewModel
        {
            get
            {
                if (this.HasItem)
                {
                    return this.toolDies;
                }
                return null;
            }
        }

        #endregion Collections

        #region Public Methods

        /// <summary>Creates a new machine.</summary>
        public void SetNewItem()
        {
            // The new machine gets the localized default name. It is added to the repository
            // before the base class makes it the current item, so it already appears in repository
            // queries during binding.
            IMachine machine = Repository.CreateMachine(Infrastructure.Localization.GetLocalizedMelradexMessage(60634, "Neue Maschine"));
            Repository.Add(machine);
            base.SetNewItem(machine);
        }

        /// <summary>Creates a copy of the machine.</summary>
        /// <param name="item">IMachine</param>
        public void SetNewItemCopy(IMachine item)
        {
            // The copy comes from the machine's own Copy method. Only its name is changed here, to
            // the localized pattern with the source name inserted in place of {0}.
            IMachine machine = item.Copy();

            machine.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);
            Repository.Add(machine);
            base.SetNewItem(machine);
        }

        /// <summary>Clears all properties.</summary>
        public override void Clear()
        {
            // The base is cleared first, and then each property view model and collection is
            // cleared.
            base.Clear();
            this.NameViewModel.Clear();
            this.IsDefaultMachineViewModel.Clear();
            this.machineBendingsCollectionViewModel.Clear();
            this.machineFormulariesCollectionViewModel.Clear();
            this.toolPistons.Clear();
            // Once detached, the collection and name handlers no longer run. Added tools then get
            // no checkbox behavior, and renames no longer reach the tool list.
            this.toolPistons.Items.CollectionChanged -= this.toolPistonsHandler;
            this.toolDies.Clear();
            this.toolDies.Items.CollectionChanged -= this.toolDiesHandler;
            this.NameViewModel.PropertyChanged -= this.namePropertyChangedHandler;
        }

        /// <summary>Refreshes all properties.</summary>
        public override void Refresh()
        {
            base.Refresh();
            this.NameViewModel.Refresh();
            this.IsDefaultMachineViewModel.Refresh();
            // Only the two tool collections are refreshed here, together with the two property
            // view models. The bending and formulary collections are refreshed in
            // OnSetPropertiesFromItem.
            this.toolPistons.Refresh();
            this.toolDies.Refresh();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>RaiseCanExecuteChangedEvents.</summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();
            // When editing is switched on or off, every command must re-query CanExecute, because
            // all of them depend on IsEditingEnabled.
            this.addMachineBendingCommand.RaiseCanExecuteChanged();
            this.addMachineFormularyCommand.RaiseCanExecuteChanged();
            // A lazily created command that has not been read yet has no listeners, so skipping it
            // loses nothing.
            if (this.addToolPistonCommand != null)
            {
                this.addToolPistonCommand.RaiseCanExecuteChanged();
            }
            if (this.addToolDieCommand != null)
            {
                this.addToolDieCommand.RaiseCanExecuteChanged();
            }
            if (this.showSelectedToolPistonListCommand != null)
            {
                this.showSelectedToolPistonListCommand.RaiseCanExecuteChanged();
            }
            if (this.showSelectedToolDieListCommand != null)
            {
                this.showSelectedToolDieListCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called when property values should be set from item.</summary>
        protected override void OnSetPropertiesFromItem()
        {
            // With no item loaded nothing is rebound. The collection properties then return null.
            if (this.HasItem)
            {
                // The name view model receives the names of all machines in the repository except
                // the current one, which IsItem filters out.
                this.NameViewModel.SetNames(this.Repository.GetMachines().Where(machine => !this.IsItem(machine)).Select(machine => machine.Name));
                this.NameViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.Name));
                // Both property view models are bound by property name to the item, so later edits
                // go to the machine itself.
                this.IsDefaultMachineViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.IsDefaultMachine));
                // The expression overload is given the MachineBendType property. The string
                // overload overridden below has an empty body.
                this.OnItemPropertyChanged(() => this.Item.MachineBendType);
                this.machineBendingsCollectionViewModel.Refresh();
                this.machineFormulariesCollectionViewModel.Refresh();
                // The piston list is reloaded from the repository, and then every entry, filtered
                // or not, gets its checkbox behavior.
                this.toolPistons.SetItems(this.Repository.GetToolPistons());
                // AllItems is read through the property rather than the field. Because HasItem is
                // true here, the property returns the same collection.
                foreach (ToolPistonViewModel toolPistonViewModel in this.ToolPistonNamesCollectionViewModel.AllItems)
                {
                    this.SetToolPistonCollectionAssignment(toolPistonViewModel);
                }
                // The same load and assignment steps as for pistons are applied to dies.
                this.toolDies.SetItems(this.Repository.GetToolDies());
                foreach (ToolDieViewModel toolDieViewModel in this.ToolDieNamesCollectionViewModel.AllItems)
                {
                    this.SetToolDieCollectionAssignment(toolDieViewModel);
                }
            }
        }

        /// <summary>Called when an item property has changed.</summary>
        /// <param name="itemPropertyName">The name of the item's property that changed.</param>
        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
        }

        #endregion Protected Methods

        #region Command Actions

        /// <summary>Command Implementation.</summary>
        private bool CanAddMachineBendingAction()
        {
            // All eight Can methods share this rule. Each Action method re-checks its own, so a
            // direct Execute call with no item loaded or with editing disabled does nothing.
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void AddMachineBendingAction()
        {
            if (this.CanAddMachineBendingAction())
            {
                // The request is only published. Creating the bending is left to whatever
                // subscribes to AddItemEvent, and the args carry the current machine.
                this.EventAggregator.GetEvent<AddItemEvent>().Publish(new AddMachineBendingEventArgs(this.Item));
            }
        }

        /// <summary>Command Implementation.</summary>
        private bool CanAddMachineFormularyAction()
        {
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void AddMachineFormularyAction()
        {
            if (this.CanAddMachineFormularyAction())
            {
                this.EventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(this.Item));
            }
        }

        /// <summary>Command Implementation.</summary>
        private bool CanAddToolPistonAction()
        {
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void AddToolPistonAction()
        {
            if (this.CanAddToolPistonAction())
            {
                // The args carry null and the machine's tool list, which can itself be null when
                // the machine has none.
                this.EventAggregator.GetEvent<AddItemEvent>().Publish(new AddToolPistonEventArgs(null, this.Item.ToolList));
            }
        }

        /// <summary>Command Implementation.</summary>
        private bool CanAddToolDieAction()
        {
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void AddToolDieAction()
        {
            if (this.CanAddToolDieAction())
            {
                this.EventAggregator.GetEvent<AddItemEvent>().Publish(new AddToolDieEventArgs(null, this.Item.ToolList));
            }
        }

        /// <summary>Command Implementation.</summary>
        private bool CanShowSelectedToolPistonListCollection()
        {
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void ShowSelectedToolPistonListCollection()
        {
            if (this.CanShowSelectedToolPistonListCollection())
            {
                // Each execution flips the flag. Two executions in a row restore the previous
                // view.
                this.ToolPistonNamesCollectionViewModel.IsFilterActive = !this.ToolPistonNamesCollectionViewModel.IsFilterActive;
            }
        }

        /// <summary>Command Implementation.</summary>
        private bool CanShowSelectedToolDieListCollection()
        {
            return this.HasItem && this.IsEditingEnabled;
        }

        /// <summary>Command Implementation.</summary>
        private void ShowSelectedToolDieListCollection()
        {
            if (this.CanShowSelectedToolDieListCollection())
            {
                this.ToolDieNamesCollectionViewModel.IsFilterActive = !this.ToolDieNamesCollectionViewModel.IsFilterActive;
            }
        }

        /// <summary>Helper for changing the ToolList name.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChangeToolListName(object sender, PropertyChangedEventArgs e)
        {
            // The property name is taken from an expression, so it tracks renames of Value at
            // compile time.
            var namePropertyName = PropertySupport.ExtractPropertyName(() => this.NameViewModel.Value);
            // Only changes to Value react. Other property notifications from the name view model,
            // such as validation changes, are ignored.
            if (string.Equals(e.PropertyName, namePropertyName, System.StringComparison.Ordinal) &&
                this.HasItem && this.Item.ToolList != null)
            {
                // The tool list name, where the machine has one (the filters allow none), is always
                // the localized prefix followed by the machine name, so it follows every rename.
                this.Item.ToolList.Name = string.Format("{0}{1}", Localization.GetLocalizedMelradexMessage(60528, "Werkzeugliste von "), this.Item.Name);
            }
        }

        /// <summary>
        /// Links a piston's checkbox to the machine's tool list. Callers must ensure an item is
        /// loaded, because Item is dereferenced without a check.
        /// </summary>
        private void SetToolPistonCollectionAssignment(ToolPistonViewModel toolPistonViewModel)
        {
            var toolList = this.Item.ToolList;
            // The modified flag is saved here and restored at the end. Any marking done while the
            // checkbox is set during loading is therefore undone, and the machine stays unmodified
            // after a load.
            var currentModifiedState = this.IsModified;

            // An existing behavior is kept. Repeated loads and later Add events therefore never
            // replace it, and it stays bound to the tool list it was created with.
            if (toolPistonViewModel.CollectionAssignment == null)
            {
                // The callback marks the machine as modified when the user later changes the
                // assignment.
                toolPistonViewModel.CollectionAssignment = new ToolListViewModelBehavior(toolList, toolPistonViewModel.Item, () => this.IsModified = true);
            }
            // The box is only ever set to checked. A piston that is not in the list keeps whatever
            // state its behavior already had.
            if (toolPistonViewModel.Item.ToolLists.Contains(this.Item.ToolList))
            {
                toolPistonViewModel.CollectionAssignment.IsChecked = true;
            }
            this.IsModified = currentModifiedState;
        }

        /// <summary>
        /// Same steps as the piston version, applied to a die and its tool lists.
        /// </summary>
        private void SetToolDieCollectionAssignment(ToolDieViewModel toolDieViewModel)
        {
            var toolList = this.Item.ToolList;
            var currentModifiedState = this.IsModified;

            if (toolDieViewModel.CollectionAssignment == null)
            {
                toolDieViewModel.CollectionAssignment = new ToolListViewModelBehavior(toolList, toolDieViewModel.Item, () => this.IsModified = true);
            }
            // A die that already lists the machine's tool list starts checked. Otherwise the state
            // is left unchanged.
            if (toolDieViewModel.Item.ToolLists.Contains(this.Item.ToolList))
            {
                toolDieViewModel.CollectionAssignment.IsChecked = true;
            }
            // Restoring the saved flag means that loading dies never marks the machine as
            // modified.
            this.IsModified = currentModifiedState;
        }

        /// <summary>
        /// Handles changes to the piston collection. Only Add is acted on, and the other actions
        /// are listed but do nothing.
        /// </summary>
        private void UpdateToolPistons(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Deactivate event for collecion change while loading all tool pistons that the collection contains information in case of an update
            this.toolPistons.Items.CollectionChanged -= this.toolPistonsHandler;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // NewItems holds the pistons added in this notification. Each one gets the
                        // same assignment as during a full load, under the same rules.
                        foreach (ToolPistonViewModel toolPistonViewModel in e.NewItems)
                        {
                            this.SetToolPistonCollectionAssignment(toolPistonViewModel);
                        }
                    }
                    break;

                // Removed, replaced, moved or reset entries get no handling, so their behaviors
                // are left as they were.
                case NotifyCollectionChangedAction.Remove:
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;
            }
            // Activate event after all tool pistons were loaded
            this.toolPistons.Items.CollectionChanged += this.toolPistonsHandler;
        }

        /// <summary>
        /// Mirrors UpdateToolPistons for the die collection. It detaches the handler, assigns added
        /// dies, and reattaches the handler.
        /// </summary>
        private void UpdateToolDies(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Deactivate event for collecion change while loading all tool dies that the collection contains information in case of an update
            this.toolDies.Items.CollectionChanged -= this.toolDiesHandler;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Each added die receives its checkbox behavior, and the box is checked if
                        // the die already lists the machine's tool list.
                        foreach (ToolDieViewModel toolDieViewModel in e.NewItems)
                        {
                            this.SetToolDieCollectionAssignment(toolDieViewModel);
                        }
                    }
                    break;

                // Removal and the other non-Add actions leave existing die behaviors untouched.
                case NotifyCollectionChangedAction.Remove:
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;
            }
            // Activate event after all tool dies were loaded
            this.toolDies.Items.CollectionChanged += this.toolDiesHandler;
        }
        #endregion Command Actions
    }
}
