/*
 * Edits one tool piston group. It provides a validated name editor, four commands and three
 * collections (pistons, group bendings, combination formularies) that match entries to the current
 * item through its ToolPistonGroup reference. The commands create nothing themselves: they publish
 * AddItemEvent through the event aggregator, and they are available only while an item is set and
 * editing is enabled. When the item's properties are loaded, every piston view model gets a
 * checkbox behavior whose IsChecked marks membership in this group. Pistons added to the
 * collection later get the same behavior through a CollectionChanged handler, which Clear
 * detaches.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    public class ToolPistonGroupContentViewModel : ItemContentViewModel<IToolPistonGroup>
    {
        private readonly DelegateCommand addToolCommand;
        private readonly DelegateCommand showSelectedToolPistonsCollectionCommand;
        private readonly DelegateCommand addToolGroupBendingCommand;
        private readonly DelegateCommand addToolGroupFormularyCommand;

        private readonly ToolPistonsCollectionViewModel toolPistonsCollectionViewModel;
        private readonly ToolGroupBendingsCollectionViewModel toolGroupBendingsCollectionViewModel;
        private readonly ToolGroupFormulariesCollectionViewModel toolGroupFormulariesCollectionViewModel;

        /// <summary>
        /// Stored in a field so the constructor, Clear and the handler itself attach and detach the
        /// same delegate.
        /// </summary>
        private NotifyCollectionChangedEventHandler toolPistonsCollectionViewModelItemsHandler;

        public ToolPistonGroupContentViewModel()
        {
            NameViewModel = new NamePropertyViewModel
                {
                    AllowedStringCharacteristics = StringCharacteristics.ValidName,
                    AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
                };

            DataErrorInfoBehavior.Add(NameViewModel, () => NameViewModel);

            addToolCommand = new DelegateCommand(AddToolAction, CanAddToolAction);
            showSelectedToolPistonsCollectionCommand = new DelegateCommand(ShowSelectedToolPistonsCollection,
                                                                           CanShowSelectedToolPistonsCollection);
            addToolGroupBendingCommand = new DelegateCommand(AddToolGroupBendingAction,
                                                             CanAddToolGroupBendingAction);
            addToolGroupFormularyCommand = new DelegateCommand(AddFormularyAction, CanAddFormularyAction);
            // Without an item the filter rejects every piston; with one it keeps pistons whose
            // ToolPistonGroup equals Item. For this collection the filter matters only while
            // IsFilterActive, which ShowSelectedToolPistonsCollection toggles.
            toolPistonsCollectionViewModel = new ToolPistonsCollectionViewModel
                {
                    ItemFilter = item => HasItem ? Item == item.ToolPistonGroup : false
                };
            // The source lambda reads Repository each time it is invoked, not once at
            // construction, so each refresh sees the repository's current bendings.
            toolGroupBendingsCollectionViewModel =
                new ToolGroupBendingsCollectionViewModel(() => Repository.GetToolGroupBendings())
                    {
                        ItemFilter = item => HasItem ? Item == item.ToolPistonGroup : false
                    };
            toolGroupFormulariesCollectionViewModel =
                new ToolGroupFormulariesCollectionViewModel(() => Repository.GetToolGroupCombinationFormularies())
                    {
                        ItemFilter = item => HasItem ? Item == item.ToolPistonGroup : false
                    };
            // Subscribed once here; nothing in this class reattaches it after Clear removes it.
            toolPistonsCollectionViewModelItemsHandler = UpdateToolPistonsCollectionViewModelItems;
            toolPistonsCollectionViewModel.Items.CollectionChanged += toolPistonsCollectionViewModelItemsHandler;
        }

        public override string Title
        {
            get { return Localization.GetLocalizedMelradexMessage(60646, "Oberwerkzeuggruppe"); }
        }

        public virtual NamePropertyViewModel NameViewModel { get; private set; }

        public ICommand AddToolCommand
        {
            get { return addToolCommand; }
        }

        public ICommand ShowSelectedToolPistonsCollectionCommand
        {
            get { return showSelectedToolPistonsCollectionCommand; }
        }

        public ICommand AddToolGroupBendingCommand
        {
            get { return addToolGroupBendingCommand; }
        }

        public ICommand AddToolGroupFormularyCommand
        {
            get { return addToolGroupFormularyCommand; }
        }

        /// <summary>
        /// Returns null while no item is set, so bindings show no collection; the underlying field
        /// stays alive and keeps its state.
        /// </summary>
        public ToolPistonsCollectionViewModel ToolPistonsCollectionViewModel
        {
            get
            {
                if (HasItem)
                {
                    return toolPistonsCollectionViewModel;
                }

                return null;
            }
        }

        public ToolGroupBendingsCollectionViewModel ToolGroupBendingsCollection
        {
            get
            {
                if (HasItem)
                {
                    return toolGroupBendingsCollectionViewModel;
                }

                return null;
            }
        }

        public ToolGroupFormulariesCollectionViewModel ToolGroupFormulariesCollectionViewModel
        {
            get
            {
                if (HasItem)
                {
                    return toolGroupFormulariesCollectionViewModel;
                }

                return null;
            }
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void SetItem(IToolPistonGroup item)
        {
            base.SetItem(item);
        }

        public void SetNewItem()
        {
            IToolPistonGroup item;
            // The group gets a localized default name and is added to the repository before the
            // base SetNewItem overload makes it the current item.
            item = Repository.CreateToolPistonGroup(Localization.GetLocalizedMelradexMessage(60647,
                                                                                        "Neue Oberwerkzeuggruppe"));
            Repository.Add(item);
            SetNewItem(item);
        }

        public void SetNewItemCopy(IToolPistonGroup item)
        {
            IToolPistonGroup copyItem;

            copyItem = item.Copy();
            // The localized format receives the source name as {0}; with the fallback text and a
            // source named "A" the copy becomes "Kopie von A". Uniqueness is not checked here.
            copyItem.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);
            Repository.Add(copyItem);
            SetNewItem(copyItem);
        }

        public override void Clear()
        {
            // Detached before anything is cleared, so clearing the piston collection cannot call
            // SetCollectionAssignment after Item has been reset.
            toolPistonsCollectionViewModel.Items.CollectionChanged -= toolPistonsCollectionViewModelItemsHandler;
            base.Clear();
            NameViewModel.Clear();
            toolPistonsCollectionViewModel.Clear();
            toolGroupBendingsCollectionViewModel.Clear();
            toolGroupFormulariesCollectionViewModel.Clear();
        }

        public override void Refresh()
        {
            base.Refresh();
            NameViewModel.Refresh();
            toolPistonsCollectionViewModel.Refresh();
            toolGroupBendingsCollectionViewModel.Refresh();
            toolGroupFormulariesCollectionViewModel.Refresh();
        }

        /// <summary>
        /// All four can-execute predicates read IsEditingEnabled, so buttons bound to these
        /// commands must be told to re-query them whenever the edit state changes.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();
            addToolCommand.RaiseCanExecuteChanged();
            showSelectedToolPistonsCollectionCommand.RaiseCanExecuteChanged();
            addToolGroupBendingCommand.RaiseCanExecuteChanged();
            addToolGroupFormularyCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSetPropertiesFromItem()
        {
            // Without an item nothing is loaded, and the collections keep whatever they held
            // before.
            if (HasItem)
            {
                // Passes the names of all other groups to the name editor, with the current item
                // excluded by IsItem so its own name is not compared with itself.
                NameViewModel.SetNames(Repository.GetToolPistonGroups()
                                                 .Where(toolPistonGroup => !IsItem(toolPistonGroup))
                                                 .Select(toolPistonGroup => toolPistonGroup.Name));
                // Binds the editor to the item's Name property, whose name is taken from the
                // expression so a renamed property fails at compile time.
                NameViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.Name));
                // Loads every piston in the repository; the filter, not this call, narrows the
                // list to members of this group.
                toolPistonsCollectionViewModel.SetItems(Repository.GetToolPistons());
                toolGroupBendingsCollectionViewModel.Refresh();
                toolGroupFormulariesCollectionViewModel.Refresh();
                // Pistons that SetItems already passed through the Add handler are visited again
                // here; SetCollectionAssignment creates a behavior only when none exists, so a
                // second call only re-checks membership.
                foreach (ToolPistonViewModel toolPistonViewModel in ToolPistonsCollectionViewModel.AllItems)
                {
                    SetCollectionAssignment(toolPistonViewModel);
                }
            }
        }

        /// <summary>
        /// Left empty: changes to item properties cause no reload here.
        /// </summary>
        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
        }

        private bool CanAddToolAction()
        {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Checks the predicate again because Execute can be called directly without consulting
        /// CanExecute.
        /// </summary>
        private void AddToolAction()
        {
            if (CanAddToolAction())
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                              .GetEvent<AddItemEvent>()
                              .Publish(new AddToolPistonEventArgs(Item, null));
            }
        }

        private bool CanShowSelectedToolPistonsCollection()
        {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Each call flips the piston filter, switching between all pistons and only this group's
        /// pistons.
        /// </summary>
        private void ShowSelectedToolPistonsCollection()
        {
            if (CanShowSelectedToolPistonsCollection())
            {
                ToolPistonsCollectionViewModel.IsFilterActive = !ToolPistonsCollectionViewModel.IsFilterActive;
            }
        }

        /// <summary>
        /// itemViewModel must be a ToolPistonViewModel, because the as-cast result is used without
        /// a null check. The behavior is created only once per piston view model and reports user
        /// toggles by setting IsModified. Members are checked here, but non-members are never
        /// unchecked.
        /// </summary>
        private void SetCollectionAssignment(ItemViewModel<IToolPiston> itemViewModel)
        {
            IToolPistonGroup toolPistonGroup;
            ToolPistonViewModel toolPistonViewModel;
            bool isModified;

            toolPistonGroup = Item;
            toolPistonViewModel = itemViewModel as ToolPistonViewModel;
            // Loading checkboxes can fire the behavior's callback, so IsModified is saved here and
            // restored at the end. Without this, opening a group would mark it modified.
            isModified = IsModified;
            if (toolPistonViewModel.CollectionAssignment == null)
            {
                toolPistonViewModel.CollectionAssignment =
                    new ToolPistonGroupViewModelBehavior(toolPistonGroup, toolPistonViewModel.Item,
                                                          () => { IsModified = true; });
            }

            if (Item == toolPistonViewModel.Item.ToolPistonGroup)
            {
                toolPistonViewModel.CollectionAssignment.IsChecked = true;
            }
            IsModified = isModified;
        }

        private void UpdateToolPistonsCollectionViewModelItems(object sender,
                                                               NotifyCollectionChangedEventArgs e)
        {
            // Detached while handling the event so changes made during assignment cannot re-enter
            // this handler, then reattached below. Only Add is handled; Remove, Replace, Move and
            // Reset are ignored.
            toolPistonsCollectionViewModel.Items.CollectionChanged -= toolPistonsCollectionViewModelItemsHandler;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (ItemViewModel<IToolPiston> toolPistonViewModel in e.NewItems)
                    {
                        SetCollectionAssignment(toolPistonViewModel);
                    }
                    break;
            }
            toolPistonsCollectionViewModel.Items.CollectionChanged += toolPistonsCollectionViewModelItemsHandler;
        }

        private bool CanAddToolGroupBendingAction()
        {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Publishes a request carrying only the group; subscribers elsewhere decide how the
        /// bending is created.
        /// </summary>
        private void AddToolGroupBendingAction()
        {
            if (CanAddToolGroupBendingAction())
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                              .GetEvent<AddItemEvent>()
                              .Publish(new AddToolGroupBendingEventArgs(Item));
            }
        }

        private bool CanAddFormularyAction()
        {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Same pattern as the other add commands, with formulary event arguments.
        /// </summary>
        private void AddFormularyAction()
        {
            if (CanAddFormularyAction())
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                              .GetEvent<AddItemEvent>()
                              .Publish(new AddFormularyEventArgs(Item));
            }
        }
    }
}
