/*
 * Edits one tool die group: its name, plus three filtered lists showing the tool dies, group
 * bendings and combination formularies that belong to it. When an item is loaded,
 * OnSetPropertiesFromItem fills the name editor and the lists, then gives each tool die row a
 * checkbox behavior bound to this group. A CollectionChanged handler on the tool die items does
 * the same for rows added later, and it detaches itself while it runs. The add commands do not
 * change the repository themselves; they publish an AddItemEvent through the Prism event
 * aggregator. Every command is enabled only while an item is loaded and editing is enabled.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents {
    public class ToolDieGroupContentViewModel : ItemContentViewModel<IToolDieGroup> {
        private readonly DelegateCommand addToolCommand;

        private readonly DelegateCommand showSelectedToolDiesCollectionCommand;

        private readonly DelegateCommand addToolGroupBendingCommand;

        private readonly DelegateCommand addToolGroupFormularyCommand;

        private readonly ToolDiesCollectionViewModel toolDiesCollectionViewModel;

        private readonly ToolGroupBendingsCollectionViewModel toolGroupBendingsCollectionViewModel;

        private readonly ToolGroupFormulariesCollectionViewModel toolGroupFormulariesCollectionViewModel;

        /// <summary>
        /// Kept in a field so that Clear and the handler itself detach and reattach the same
        /// delegate instance.
        /// </summary>
        private NotifyCollectionChangedEventHandler toolDiesCollectionViewModelItemsHandler;

        public ToolDieGroupContentViewModel() {
            NameViewModel = new NamePropertyViewModel {
                AllowedStringCharacteristics = StringCharacteristics.ValidName,
                AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
            };
            DataErrorInfoBehavior.Add(NameViewModel, () => NameViewModel);

            addToolCommand = new DelegateCommand(
                AddToolAction, CanAddToolAction
            );

            showSelectedToolDiesCollectionCommand = new DelegateCommand(ShowSelectedToolDiesCollection, CanShowSelectedToolDiesCollection);

            addToolGroupBendingCommand = new DelegateCommand(
                AddToolGroupBendingAction, CanAddToolGroupBendingAction
            );

            addToolGroupFormularyCommand = new DelegateCommand(
                AddFormularyAction, CanAddFormularyAction
            );

            // Each of the three filters keeps only entries whose ToolDieGroup is the loaded item,
            // compared by reference rather than by name or value.
            toolDiesCollectionViewModel = new ToolDiesCollectionViewModel {
                ItemFilter = item => {
                    // The HasItem check comes first because without an item Item may be null, and
                    // ReferenceEquals(null, null) would otherwise match every entry that has no
                    // group.
                    return HasItem && ReferenceEquals(Item, item.ToolDieGroup);
                }
            };

            // The bendings and formularies lists get a delegate instead of a list, so the
            // repository is read only when the collection invokes it. Tool dies are instead pushed
            // in with SetItems in OnSetPropertiesFromItem.
            toolGroupBendingsCollectionViewModel = new ToolGroupBendingsCollectionViewModel(() => Repository.GetToolGroupBendings()) {
                ItemFilter = item => {
                    return HasItem && ReferenceEquals(Item, item.ToolDieGroup);
                }
            };

            toolGroupFormulariesCollectionViewModel = new ToolGroupFormulariesCollectionViewModel(() => Repository.GetToolGroupCombinationFormularies()) {
                ItemFilter = item => {
                    return HasItem && ReferenceEquals(Item, item.ToolDieGroup);
                }
            };

            toolDiesCollectionViewModelItemsHandler = UpdateToolDiesCollectionViewModelItems;
            toolDiesCollectionViewModel.Items.CollectionChanged += toolDiesCollectionViewModelItemsHandler;
        }

        public override string Title => Localization.GetLocalizedMelradexMessage(60642, "Unterwerkzeuggruppe");

        public virtual NamePropertyViewModel NameViewModel { get; private set; }

        public ICommand AddToolCommand {
            get { return addToolCommand; }
        }

        public ICommand ShowSelectedToolDiesCollectionCommand {
            get { return showSelectedToolDiesCollectionCommand; }
        }

        public ICommand AddToolGroupBendingCommand {
            get { return addToolGroupBendingCommand; }
        }

        public ICommand AddToolGroupFormularyCommand {
            get { return addToolGroupFormularyCommand; }
        }

        /// <summary>
        /// All three collection properties return null while no item is loaded, so bindings see no
        /// list at all rather than an empty or stale one.
        /// </summary>
        public ToolDiesCollectionViewModel ToolDiesCollectionViewModel {
            get { return HasItem ? toolDiesCollectionViewModel : null; }
        }

        public ToolGroupBendingsCollectionViewModel ToolGroupBendingsCollection {
            get { return HasItem ? toolGroupBendingsCollectionViewModel : null; }
        }

        public ToolGroupFormulariesCollectionViewModel ToolGroupFormulariesCollectionViewModel {
            get { return HasItem ? toolGroupFormulariesCollectionViewModel : null; }
        }

        public void SetNewItem() {
            // The new group is added to the repository before it is set as the item, so it already
            // counts as an existing group when the view model loads it.
            var item = Repository.CreateToolDieGroup(Localization.GetLocalizedMelradexMessage(60643, "Neue Unterwerkzeuggruppe"));
            Repository.Add(item);
            SetNewItem(item);
        }

        public void SetNewItemCopy(IToolDieGroup item) {
            var newItem = item.Copy();
            // With the fallback text, copying a group named A gives the copy the name "Kopie von
            // A".
            newItem.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);
            Repository.Add(newItem);
            SetNewItem(newItem);
        }

        public override void Clear() {
            // The items handler is detached first, so changes to the tool die items during
            // teardown reach no handler.
            toolDiesCollectionViewModel.Items.CollectionChanged -= toolDiesCollectionViewModelItemsHandler;

            base.Clear();

            NameViewModel.Clear();
            toolDiesCollectionViewModel.Clear();
            toolGroupBendingsCollectionViewModel.Clear();
            toolGroupFormulariesCollectionViewModel.Clear();
        }

        public override void Refresh() {
            // The base refresh runs first, then the name editor and the three lists are refreshed
            // from the current state.
            base.Refresh();

            NameViewModel.Refresh();

            toolDiesCollectionViewModel.Refresh();
            toolGroupBendingsCollectionViewModel.Refresh();
            toolGroupFormulariesCollectionViewModel.Refresh();
        }

        protected override void OnEditEnabledChanged() {
            base.OnEditEnabledChanged();

            // The enabled state of every command depends on IsEditingEnabled, so each command is
            // told to re-query CanExecute when it changes.
            addToolCommand.RaiseCanExecuteChanged();
            showSelectedToolDiesCollectionCommand.RaiseCanExecuteChanged();
            addToolGroupBendingCommand.RaiseCanExecuteChanged();
            addToolGroupFormularyCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSetPropertiesFromItem() {
            if (HasItem) {
                // Passes the names of all other groups, leaving out the loaded item, so its own
                // current name is not among them.
                NameViewModel.SetNames(Repository.GetToolDieGroups().
                    Where(toolDieGroup => !IsItem(toolDieGroup)).
                    Select(toolDieGroup => toolDieGroup.Name)
                );
                NameViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.Name));

                // Tool dies are loaded from the whole repository and then narrowed by the item
                // filter. The other two lists re-read through their delegates.
                toolDiesCollectionViewModel.SetItems(Repository.GetToolDies());
                toolGroupBendingsCollectionViewModel.Refresh();
                toolGroupFormulariesCollectionViewModel.Refresh();

                // Initialize the collection assignment for every tool die.
                foreach (var itemViewModel in ToolDiesCollectionViewModel.AllItems) {
                    SetCollectionAssignment(itemViewModel);
                }
            }
        }

        protected override void OnItemPropertyChanged(string itemPropertyName) {

        }

        private bool CanAddToolAction() {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Is called by the command to publish the <see cref="AddItemEvent" /> for a new tool die.
        /// </summary>
        private void AddToolAction() {
            // Checked again because Execute can be called directly without going through
            // CanExecute. The same applies to the other add actions.
            if (CanAddToolAction()) {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // Publishes a request for a new tool die in this group; the second argument is
                // passed as null.
                eventAggregator.GetEvent<AddItemEvent>().Publish(new AddToolDieEventArgs(Item, null));
            }
        }

        private bool CanShowSelectedToolDiesCollection() {
            return HasItem && IsEditingEnabled;
        }

        private void ShowSelectedToolDiesCollection() {
            if (CanShowSelectedToolDiesCollection()) {
                // Toggles the filter. When it is off, the list is no longer narrowed to this
                // group's dies, which lets the user check dies from other groups.
                ToolDiesCollectionViewModel.IsFilterActive = !ToolDiesCollectionViewModel.IsFilterActive;
            }
        }

        private void SetCollectionAssignment(CollectionItemViewModel<IToolDie> itemViewModel) {
            var toolDieGroup = Item;
            var toolDieViewModel = itemViewModel as ToolDieViewModel;
            // IsModified is saved so that loading or adding rows does not mark the group as
            // edited.
            var oldIsModified = IsModified;

            // A row that already has a behavior keeps it, so repeated calls for the same row
            // create no second behavior.
            if (toolDieViewModel.CollectionAssignment == null) {
                // The callback sets IsModified, so later checkbox changes by the user mark the
                // group as modified.
                toolDieViewModel.CollectionAssignment = new ToolDieGroupViewModelBehavior(toolDieGroup, toolDieViewModel.Item, () => { IsModified = true; });
            }

            // Only dies that already belong to this group are checked. Other rows are left as they
            // are and are never unchecked here.
            if (ReferenceEquals(Item, toolDieViewModel.Item.ToolDieGroup)) {
                toolDieViewModel.CollectionAssignment.IsChecked = true;
            }

            // Restores the saved flag and undoes any change made during initialisation, including
            // one made through the callback above.
            IsModified = oldIsModified;
        }

        private void UpdateToolDiesCollectionViewModelItems(object sender, NotifyCollectionChangedEventArgs e) {
            // Detached while running, so any changes to the items made while handling this event
            // cannot re-enter the handler.
            toolDiesCollectionViewModel.Items.CollectionChanged -= toolDiesCollectionViewModelItemsHandler;

            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    // Only added rows need a behavior. On remove, move or reset the rows that
                    // remain already have theirs.
                    foreach (CollectionItemViewModel<IToolDie> itemViewModel in e.NewItems) {
                        SetCollectionAssignment(itemViewModel);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    // nothing to do here
                    break;
            }

            // Reattached last, so the next change to the items is handled again.
            toolDiesCollectionViewModel.Items.CollectionChanged += toolDiesCollectionViewModelItemsHandler;
        }

        private bool CanAddToolGroupBendingAction() {
            return HasItem && IsEditingEnabled;
        }

        private void AddToolGroupBendingAction() {
            if (CanAddToolGroupBendingAction()) {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // The event carries only the group. The new bending is expected to be created by
                // whatever handles AddItemEvent.
                eventAggregator.GetEvent<AddItemEvent>().Publish(new AddToolGroupBendingEventArgs(Item));
            }
        }

        private bool CanAddFormularyAction() {
            return HasItem && IsEditingEnabled;
        }

        private void AddFormularyAction() {
            if (CanAddFormularyAction()) {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(Item));
            }
        }
    }
}
