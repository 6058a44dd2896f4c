/*
 * Acts as the central view model of the direct editor: it owns the one content view model shown in
 * the workspace and swaps it in response to events published through the Prism event aggregator.
 * Each incoming show, copy, add, list, find, report or debug request first asks the base class
 * through TryLeaveContentViewModel whether the current content may be left, and only then builds a
 * new content view model and assigns it to ContentViewModel. Deletion requests get a confirmation
 * prompt, remove the entities through Repository and save once. Five workspace-level commands
 * forward to the matching commands of whatever content is active, and their enabled state is kept
 * in step by subscribing to the inner commands' CanExecuteChanged when content is activated and
 * unsubscribing when it is deactivated.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents.Debug;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Microsoft.Practices.Unity;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels
{
    /// <summary>
    /// Diese Klasse bildet den zentralen Ausgangspunkt für die Ansichten des direkten Editors. Diese Klasse kann von anderen Objekten referenziert
    /// und genutzt werden.
    /// </summary>
	public class WorkspaceViewModel : WorkspaceViewModelBase, IWorkspaceViewModel
    {
        #region private fieldmembers

        /// <summary>
        /// Outer commands bound by the workspace toolbar; the delete, copy, add and show commands
        /// never act themselves, they only look up and run the matching command of the current
        /// ContentViewModel.
        /// </summary>
        private readonly DelegateCommand deleteCommand;
        private readonly DelegateCommand copyCommand;
        private readonly DelegateCommand addCommand;
        private readonly DelegateCommand showCommand;
        private readonly DelegateCommand lastContentCommand;
        /// <summary>
        /// Handlers kept in fields so that OnActivateContentViewModel and
        /// OnDeactivateContentViewModel add and remove the same delegate instances on the inner
        /// commands' CanExecuteChanged events.
        /// </summary>
        private readonly System.EventHandler deleteCommandEventHandler;
        private readonly System.EventHandler copyCommandEventHandler;
        private readonly System.EventHandler addCommandEventHandler;
        private readonly System.EventHandler showCommandEventHandler;

        #endregion

        #region constructor

        /// <summary>
        /// Builds the commands, registers this object as IWorkspaceViewModel in the Unity container
        /// and subscribes to every workspace event, so the object is fully wired as soon as it is
        /// constructed.
        /// </summary>
        public WorkspaceViewModel()
        {
            // Each command pairs an action with a can-execute check; the checks re-evaluate only
            // when RaiseCanExecuteChanged is called on the command.
            deleteCommand = new DelegateCommand(DeleteAction, CanDeleteAction);
            copyCommand = new DelegateCommand(CopyAction, CanCopyAction);
            addCommand = new DelegateCommand(AddAction, CanAddAction);
            showCommand = new DelegateCommand(ShowAction, CanShowAction);
            lastContentCommand = new DelegateCommand(LastContentAction, CanLastContentAction);

            // Method group conversions create the delegates once here; the same instances are used
            // later for both += and -=.
            deleteCommandEventHandler = OnContentDeleteCanExecuteChanged;
            copyCommandEventHandler = OnContentCopyCanExecuteChanged;
            addCommandEventHandler = OnContentAddCanExecuteChanged;
            showCommandEventHandler = OnContentShowCanExecuteChanged;

            // Registering the instance makes later resolutions of IWorkspaceViewModel from the
            // container return this object rather than a new one.
            var container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            container.RegisterInstance(typeof(IWorkspaceViewModel), this);

            // All subscriptions below use Subscribe with only the action, so Prism's default
            // options apply to each of them.
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // CloseEvent and CloseContentEvent let the workspace veto or carry out closing
            // depending on whether the current content can be left.
            eventAggregator.GetEvent<CloseEvent>().Subscribe(OnClose);
            eventAggregator.GetEvent<CloseContentEvent>().Subscribe(OnCloseContent);
            // For each of twelve entity interfaces, show, delete and copy events are routed to the
            // generic handlers closed over that interface, so TEntity matches the published event
            // type and Repository.LoadEntity<TEntity> reloads with that type.
            eventAggregator.GetEvent<ShowItemEvent<IMaterial>>().Subscribe(OnShowItem<IMaterial>);
            eventAggregator.GetEvent<DeleteItemsEvent<IMaterial>>().Subscribe(OnDeleteItems<IMaterial>);
            eventAggregator.GetEvent<CopyItemEvent<IMaterial>>().Subscribe(OnCopyItem<IMaterial>);
            eventAggregator.GetEvent<ShowItemEvent<ISheet>>().Subscribe(OnShowItem<ISheet>);
            eventAggregator.GetEvent<DeleteItemsEvent<ISheet>>().Subscribe(OnDeleteItems<ISheet>);
            eventAggregator.GetEvent<CopyItemEvent<ISheet>>().Subscribe(OnCopyItem<ISheet>);
            eventAggregator.GetEvent<ShowItemEvent<ITool>>().Subscribe(OnShowItem<ITool>);
            eventAggregator.GetEvent<DeleteItemsEvent<ITool>>().Subscribe(OnDeleteItems<ITool>);
            eventAggregator.GetEvent<CopyItemEvent<ITool>>().Subscribe(OnCopyItem<ITool>);
            eventAggregator.GetEvent<ShowItemEvent<IToolPiston>>().Subscribe(OnShowItem<IToolPiston>);
            eventAggregator.GetEvent<DeleteItemsEvent<IToolPiston>>().Subscribe(OnDeleteItems<IToolPiston>);
            eventAggregator.GetEvent<CopyItemEvent<IToolPiston>>().Subscribe(OnCopyItem<IToolPiston>);
            eventAggregator.GetEvent<ShowItemEvent<IToolDie>>().Subscribe(OnShowItem<IToolDie>);
            eventAggregator.GetEvent<DeleteItemsEvent<IToolDie>>().Subscribe(OnDeleteItems<IToolDie>);
            eventAggregator.GetEvent<CopyItemEvent<IToolDie>>().Subscribe(OnCopyItem<IToolDie>);
            eventAggregator.GetEvent<ShowItemEvent<IToolPistonGroup>>().Subscribe(OnShowItem<IToolPistonGroup>);
            eventAggregator.GetEvent<DeleteItemsEvent<IToolPistonGroup>>().Subscribe(OnDeleteItems<IToolPistonGroup>);
            eventAggregator.GetEvent<CopyItemEvent<IToolPistonGroup>>().Subscribe(OnCopyItem<IToolPistonGroup>);
            eventAggregator.GetEvent<ShowItemEvent<IToolDieGroup>>().Subscribe(OnShowItem<IToolDieGroup>);
            eventAggregator.GetEvent<DeleteItemsEvent<IToolDieGroup>>().Subscribe(OnDeleteItems<IToolDieGroup>);
            eventAggregator.GetEvent<CopyItemEvent<IToolDieGroup>>().Subscribe(OnCopyItem<IToolDieGroup>);
            eventAggregator.GetEvent<ShowItemEvent<IMachine>>().Subscribe(OnShowItem<IMachine>);
            eventAggregator.GetEvent<DeleteItemsEvent<IMachine>>().Subscribe(OnDeleteItems<IMachine>);
            eventAggregator.GetEvent<CopyItemEvent<IMachine>>().Subscribe(OnCopyItem<IMachine>);
            eventAggregator.GetEvent<ShowItemEvent<IFormulary>>().Subscribe(OnShowItem<IFormulary>);
            eventAggregator.GetEvent<DeleteItemsEvent<IFormulary>>().Subscribe(OnDeleteItems<IFormulary>);
            eventAggregator.GetEvent<CopyItemEvent<IFormulary>>().Subscribe(OnCopyItem<IFormulary>);
            eventAggregator.GetEvent<ShowItemEvent<IMachineBending>>().Subscribe(OnShowItem<IMachineBending>);
            eventAggregator.GetEvent<DeleteItemsEvent<IMachineBending>>().Subscribe(OnDeleteItems<IMachineBending>);
            eventAggregator.GetEvent<CopyItemEvent<IMachineBending>>().Subscribe(OnCopyItem<IMachineBending>);
            eventAggregator.GetEvent<ShowItemEvent<IToolGroupBending>>().Subscribe(OnShowItem<IToolGroupBending>);
            eventAggregator.GetEvent<DeleteItemsEvent<IToolGroupBending>>().Subscribe(OnDeleteItems<IToolGroupBending>);
            eventAggregator.GetEvent<CopyItemEvent<IToolGroupBending>>().Subscribe(OnCopyItem<IToolGroupBending>);
            eventAggregator.GetEvent<ShowItemEvent<IDefaultToolPair>>().Subscribe(OnShowItem<IDefaultToolPair>);
            eventAggregator.GetEvent<DeleteItemsEvent<IDefaultToolPair>>().Subscribe(OnDeleteItems<IDefaultToolPair>);
            eventAggregator.GetEvent<CopyItemEvent<IDefaultToolPair>>().Subscribe(OnCopyItem<IDefaultToolPair>);
            // Add, list, find, report and debug events are not per type; their event arguments
            // carry the type or kind that decides which content view model is built.
            eventAggregator.GetEvent<AddItemEvent>().Subscribe(OnAddItem);
            eventAggregator.GetEvent<ShowItemsEvent>().Subscribe(OnShowItems);
            eventAggregator.GetEvent<FindEvent>().Subscribe(OnFind);
            eventAggregator.GetEvent<ReportEvent>().Subscribe(OnReport);
            eventAggregator.GetEvent<DebugShowContentEvent>().Subscribe(OnDebugShowContent);
        }

        #endregion //constructor

        #region public properties

        /// <summary>
        /// Collapsed whenever there is no content or the content reports IsReadOnlyContent; Visible
        /// only for non-read-only content. OnContentViewModelChanged raises the change notification
        /// for this property.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get
            {
                var buttonsVisible = true;

                // With content present the result follows IsReadOnlyContent, for example read-only
                // content gives false and so Collapsed.
                if (ContentViewModel != null)
                {
                    buttonsVisible = !ContentViewModel.IsReadOnlyContent;
                }
                else
                {
                    buttonsVisible = false;
                }

                if (buttonsVisible == false)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        #endregion //public properties

        #region public commands

        /// <summary>
        /// Exposed as ICommand so bindings can call CanExecute and Execute; the concrete
        /// DelegateCommand fields stay private so only this class can raise CanExecuteChanged.
        /// </summary>
        public ICommand DeleteCommand { get { return deleteCommand; } }
        public ICommand CopyCommand { get { return copyCommand; } }
        public ICommand AddCommand { get { return addCommand; } }
        public ICommand ShowCommand { get { return showCommand; } }
        public ICommand LastContentCommand { get { return lastContentCommand; } }

        #endregion //public commands

        #region protected methods

        /// <summary>
        /// Called when ContentViewModel changes; the new content may offer different inner
        /// commands, so the button visibility and the four forwarding commands are re-evaluated.
        /// </summary>
        protected override void OnContentViewModelChanged()
        {
            OnPropertyChanged(() => ButtonVisibility);
            // Raising CanExecuteChanged makes bound controls call CanAddAction and the others
            // again, which look up the inner command of the new content.
            addCommand.RaiseCanExecuteChanged();
            copyCommand.RaiseCanExecuteChanged();
            deleteCommand.RaiseCanExecuteChanged();
            showCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only the last-content command depends on HasLastContent, so only it is re-evaluated
        /// here.
        /// </summary>
        protected override void OnLastContentViewModelChanged()
        {
            lastContentCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Subscribes to the CanExecuteChanged events of the inner commands of the content being
        /// activated, so a change in the inner state (for example a selection change in a list)
        /// re-raises the matching outer command. Content without a given inner command gets no
        /// subscription for it.
        /// </summary>
        protected override void OnActivateContentViewModel(IContentViewModel contentViewModel)
        {
            // The Get helpers return null for null content or content that implements neither item
            // nor collection interface, so each step is guarded.
            var contentDeleteCommand = GetContentDeleteCommand(contentViewModel);

            if (contentDeleteCommand != null)
                contentDeleteCommand.CanExecuteChanged += deleteCommandEventHandler;

            var contentCopyCommand = GetContentCopyCommand(contentViewModel);

            if (contentCopyCommand != null)
                contentCopyCommand.CanExecuteChanged += copyCommandEventHandler;

            var contentAddCommand = GetContentAddCommand(contentViewModel);

            if (contentAddCommand != null)
                contentAddCommand.CanExecuteChanged += addCommandEventHandler;

            var contentShowCommand = GetContentShowCommand(contentViewModel);

            if (contentShowCommand != null)
                contentShowCommand.CanExecuteChanged += showCommandEventHandler;
        }

        /// <summary>
        /// Mirror of OnActivateContentViewModel: removes the same handlers from the same inner
        /// commands, so a deactivated content no longer drives the workspace buttons and is not
        /// held by this object through those events.
        /// </summary>
        protected override void OnDeactivateContentViewModel(IContentViewModel contentViewModel)
        {
            var contentDeleteCommand = GetContentDeleteCommand(contentViewModel);

            if (contentDeleteCommand != null)
                contentDeleteCommand.CanExecuteChanged -= deleteCommandEventHandler;

            var contentCopyCommand = GetContentCopyCommand(contentViewModel);

            if (contentCopyCommand != null)
                contentCopyCommand.CanExecuteChanged -= copyCommandEventHandler;

            var contentAddCommand = GetContentAddCommand(contentViewModel);

            if (contentAddCommand != null)
                contentAddCommand.CanExecuteChanged -= addCommandEventHandler;

            var contentShowCommand = GetContentShowCommand(contentViewModel);

            if (contentShowCommand != null)
                contentShowCommand.CanExecuteChanged -= showCommandEventHandler;
        }

        protected override void OnContentViewModelPropertyChanged(string propertyName)
        {

        }

        /// <summary>
        /// Calls the base implementation first, then re-evaluates add, copy and delete; the show
        /// command is not re-raised here.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();
            addCommand.RaiseCanExecuteChanged();
            copyCommand.RaiseCanExecuteChanged();
            deleteCommand.RaiseCanExecuteChanged();
        }

        #endregion //protected methods

        #region private methods

        /// <summary>
        /// Maps an existing entity to a new content view model that displays it through SetItem.
        /// The first matching is-check wins, so for an object implementing several interfaces the
        /// order of branches decides the result; for a type matching no branch the method returns
        /// null.
        /// </summary>
        private static IContentViewModel CreateItemContentViewModel(ISheetMetalData item)
        {
            IContentViewModel contentViewModel = null;

            // item is Material
            if (item is IMaterial)
            {
                var materialContentViewModel = new MaterialContentViewModel();
                materialContentViewModel.SetItem(item as IMaterial);
                contentViewModel = materialContentViewModel;
            } // item is Sheet
            else if (item is ISheet)
            {
                var sheetContentViewModel = new SheetContentViewModel();
                sheetContentViewModel.SetItem(item as ISheet);
                contentViewModel = sheetContentViewModel;
            } // item is ToolPiston
            else if (item is IToolPiston)
            {
                var toolPistonContentViewModel = new ToolPistonContentViewModel();
                toolPistonContentViewModel.SetItem(item as IToolPiston);
                contentViewModel = toolPistonContentViewModel;
            } // item is ToolDie
            else if (item is IToolDie)
            {
                var toolDieContentViewModel = new ToolDieContentViewModel();
                toolDieContentViewModel.SetItem(item as IToolDie);
                contentViewModel = toolDieContentViewModel;
            } // item is ToolPistonGroup
            else if (item is IToolPistonGroup)
            {
                var toolPistonGroupContentViewModel = new ToolPistonGroupContentViewModel();
                toolPistonGroupContentViewModel.SetItem(item as IToolPistonGroup);
                contentViewModel = toolPistonGroupContentViewModel;
            } // item is ToolDieGroup
            else if (item is IToolDieGroup)
            {
                var toolDieGroupContentViewModel = new ToolDieGroupContentViewModel();
                toolDieGroupContentViewModel.SetItem(item as IToolDieGroup);
                contentViewModel = toolDieGroupContentViewModel;
            } // item is Machine
            else if (item is IMachine)
            {
                var machineContentViewModel = new MachineContentViewModel();
                machineContentViewModel.SetItem(item as IMachine);
                contentViewModel = machineContentViewModel;
            } // item is Formulary
            else if (item is IFormulary)
            {
                var formularyContentViewModel = new FormularyContentViewModel();
                formularyContentViewModel.SetItem(item as IFormulary);
                contentViewModel = formularyContentViewModel;
            } // item is ToolGroupBending
            else if (item is IToolGroupBending)
            {
                var toolGroupBendingContentViewModel = new ToolGroupBendingContentViewModel();
                toolGroupBendingContentViewModel.SetItem(item as IToolGroupBending);
                contentViewModel = toolGroupBendingContentViewModel;
            } // item is MachineBending
            else if (item is IMachineBending)
            {
                var machineBendingContentViewModel = new MachineBendingContentViewModel();
                machineBendingContentViewModel.SetItem(item as IMachineBending);
                contentViewModel = machineBendingContentViewModel;
            } // item is DefaultToolPair
            else if (item is IDefaultToolPair)
            {
                var defaultToolPairContentViewModel = new DefaultToolPairContentViewModel();
                defaultToolPairContentViewModel.SetItem(item as IDefaultToolPair);
                contentViewModel = defaultToolPairContentViewModel;
            }

            // The result is assigned directly to ContentViewModel by OnShowItem.
            return contentViewModel;
        }

        /// <summary>
        /// Builds content for a new, empty entity. The branch is chosen by exact equality of
        /// eventArgs.ItemType with an interface type, so the event must carry the interface type
        /// itself, not an implementing class. Where a derived event argument class is published,
        /// its fields are passed to the parameterised SetNewItem as preset values; otherwise the
        /// parameterless SetNewItem is used. An unmatched type yields null.
        /// </summary>
        private static IContentViewModel CreateNewItemContentViewModel(AddItemEventArgs eventArgs)
        {
            IContentViewModel contentViewModel = null;

            // item is Formulary
            if (eventArgs.ItemType == typeof(IFormulary))
            {
                // The as-cast yields null for a plain AddItemEventArgs, which selects the
                // parameterless SetNewItem below.
                var formularyContentViewModel = new FormularyContentViewModel();
                var addFormularyEventArgs = eventArgs as AddFormularyEventArgs;

                if (addFormularyEventArgs != null)
                {
                    formularyContentViewModel.SetNewItem(addFormularyEventArgs.Assignment, addFormularyEventArgs.Material, addFormularyEventArgs.Machine, addFormularyEventArgs.ToolPistonGroup, addFormularyEventArgs.ToolDieGroup);
                }
                else
                {
                    formularyContentViewModel.SetNewItem();
                }

                contentViewModel = formularyContentViewModel;
            } // item is Machine
            else if (eventArgs.ItemType == typeof(IMachine))
            {
                var machineContentViewModel = new MachineContentViewModel();
                machineContentViewModel.SetNewItem();
                contentViewModel = machineContentViewModel;
            } // item is MachineBending
            else if (eventArgs.ItemType == typeof(IMachineBending))
            {
                var machineBendingContentViewModel = new MachineBendingContentViewModel();
                var addMachineBendingEventArgs = eventArgs as AddMachineBendingEventArgs;

                if (addMachineBendingEventArgs != null)
                {
                    machineBendingContentViewModel.SetNewItem(addMachineBendingEventArgs.Sheet, addMachineBendingEventArgs.Machine);
                }
                else
                {
                    machineBendingContentViewModel.SetNewItem();
                }

                contentViewModel = machineBendingContentViewModel;
            } // item is Material
            else if (eventArgs.ItemType == typeof(IMaterial))
            {
                var materialContentViewModel = new MaterialContentViewModel();
                materialContentViewModel.SetNewItem();
                contentViewModel = materialContentViewModel;
            } // item is Sheet
            else if (eventArgs.ItemType == typeof(ISheet))
            {
                var sheetContentViewModel = new SheetContentViewModel();
                var addSheetEventArgs = eventArgs as AddSheetEventArgs;

                if (addSheetEventArgs != null)
                {
                    sheetContentViewModel.SetNewItem(addSheetEventArgs.Material);
                }
                else
                {
                    sheetContentViewModel.SetNewItem();
                }

                contentViewModel = sheetContentViewModel;
            } // item is Tool
            else if (eventArgs.ItemType == typeof(IToolPiston))
            {
                var toolContentViewModel = new ToolPistonContentViewModel();
                var addToolPistonEventArgs = eventArgs as AddToolPistonEventArgs;

                // The preset overload is used only when the args are AddToolPistonEventArgs and at
                // least one of ToolPistonGroup or ToolList is set; for example args with both null
                // fall back to SetNewItem(). The die branch below follows the same rule.
                if (addToolPistonEventArgs != null && (addToolPistonEventArgs.ToolPistonGroup != null || addToolPistonEventArgs.ToolList != null))
                {
                    toolContentViewModel.SetNewItem(addToolPistonEventArgs.ToolPistonGroup, addToolPistonEventArgs.ToolList);
                }
                else
                {
                    toolContentViewModel.SetNewItem();
                }

                contentViewModel = toolContentViewModel;
            } // item is ToolDie
            else if (eventArgs.ItemType == typeof(IToolDie))
            {
                var toolContentViewModel = new ToolDieContentViewModel();
                var addToolDieEventArgs = eventArgs as AddToolDieEventArgs;
                if (addToolDieEventArgs != null && (addToolDieEventArgs.ToolDieGroup != null || addToolDieEventArgs.ToolList != null))
                {
                    toolContentViewModel.SetNewItem(addToolDieEventArgs.ToolDieGroup, addToolDieEventArgs.ToolList);
                }
                else
                {
                    toolContentViewModel.SetNewItem();
                }

                contentViewModel = toolContentViewModel;
            } // item is ToolDieGroup
            else if (eventArgs.ItemType == typeof(IToolDieGroup))
            {
                var toolDieGroupContentViewModel = new ToolDieGroupContentViewModel();
                toolDieGroupContentViewModel.SetNewItem();
                contentViewModel = toolDieGroupContentViewModel;
            } // item is ToolGroupBending
            else if (eventArgs.ItemType == typeof(IToolGroupBending))
            {
                var toolGroupBendingContentViewModel = new ToolGroupBendingContentViewModel();
                var addToolGroupBendingEventArgs = eventArgs as AddToolGroupBendingEventArgs;

                if (addToolGroupBendingEventArgs != null)
                {
                    toolGroupBendingContentViewModel.SetNewItem(addToolGroupBendingEventArgs.Sheet, addToolGroupBendingEventArgs.ToolPistonGroup, addToolGroupBendingEventArgs.ToolDieGroup);
                }
                else
                {
                    toolGroupBendingContentViewModel.SetNewItem();
                }

                contentViewModel = toolGroupBendingContentViewModel;
            } // item is ToolPistonGroup
            else if (eventArgs.ItemType == typeof(IToolPistonGroup))
            {
                var toolPistonGroupContentViewModel = new ToolPistonGroupContentViewModel();
                toolPistonGroupContentViewModel.SetNewItem();
                contentViewModel = toolPistonGroupContentViewModel;
            } // item is DefaultToolPair
            else if (eventArgs.ItemType == typeof(IDefaultToolPair))
            {
                var defaultToolPairContentViewModel = new DefaultToolPairContentViewModel();
                var addDefaultToolPairEventArgs = eventArgs as AddDefaultToolPairEventArgs;

                if (addDefaultToolPairEventArgs != null)
                {
                    defaultToolPairContentViewModel.SetNewItem(addDefaultToolPairEventArgs.Machine, addDefaultToolPairEventArgs.Sheet, addDefaultToolPairEventArgs.ToolPiston, addDefaultToolPairEventArgs.ToolDie);
                }
                else
                {
                    defaultToolPairContentViewModel.SetNewItem();
                }

                contentViewModel = defaultToolPairContentViewModel;
            }

            return contentViewModel;
        }

        /// <summary>
        /// Builds content that starts a new entity from a copy of an existing one through
        /// SetNewItemCopy. As in CreateItemContentViewModel the first matching is-check wins and an
        /// unmatched type returns null, but the branch order differs from that method.
        /// </summary>
        private static IContentViewModel CreateItemCopyContentViewModel(ISheetMetalData item)
        {
            IContentViewModel contentViewModel = null;

            // item is Formulary
            if (item is IFormulary)
            {
                var formularyContentViewModel = new FormularyContentViewModel();
                formularyContentViewModel.SetNewItemCopy(item as IFormulary);
                contentViewModel = formularyContentViewModel;
            } // item is Machine
            else if (item is IMachine)
            {
                var machineContentViewModel = new MachineContentViewModel();
                machineContentViewModel.SetNewItemCopy(item as IMachine);
                contentViewModel = machineContentViewModel;
            } // item is MachineBending
            else if (item is IMachineBending)
            {
                var machineBendingContentViewModel = new MachineBendingContentViewModel();
                machineBendingContentViewModel.SetNewItemCopy(item as IMachineBending);
                contentViewModel = machineBendingContentViewModel;
            } // item is Material
            else if (item is IMaterial)
            {
                var materialContentViewModel = new MaterialContentViewModel();
                materialContentViewModel.SetNewItemCopy(item as IMaterial);
                contentViewModel = materialContentViewModel;
            } // item is Sheet
            else if (item is ISheet)
            {
                var sheetContentViewModel = new SheetContentViewModel();
                sheetContentViewModel.SetNewItemCopy(item as ISheet);
                contentViewModel = sheetContentViewModel;
            } // item is ToolDie
            else if (item is IToolDie)
            {
                var toolDieContentViewModel = new ToolDieContentViewModel();
                toolDieContentViewModel.SetNewItemCopy(item as IToolDie);
                contentViewModel = toolDieContentViewModel;
            } // item is ToolDieGroup
            else if (item is IToolDieGroup)
            {
                var toolDieGroupContentViewModel = new ToolDieGroupContentViewModel();
                toolDieGroupContentViewModel.SetNewItemCopy(item as IToolDieGroup);
                contentViewModel = toolDieGroupContentViewModel;
            } // item is ToolGroupBending
            else if (item is IToolGroupBending)
            {
                var toolGroupBendingContentViewModel = new ToolGroupBendingContentViewModel();
                toolGroupBendingContentViewModel.SetNewItemCopy(item as IToolGroupBending);
                contentViewModel = toolGroupBendingContentViewModel;
            } // item is ToolList
            else if (item is IToolList) { }
            else if (item is IToolPiston)
            {
                var toolPistonContentViewModel = new ToolPistonContentViewModel();
                toolPistonContentViewModel.SetNewItemCopy(item as IToolPiston);
                contentViewModel = toolPistonContentViewModel;
            } // item is ToolPistonGroup
            else if (item is IToolPistonGroup)
            {
                var toolPistonGroupContentViewModel = new ToolPistonGroupContentViewModel();
                toolPistonGroupContentViewModel.SetNewItemCopy(item as IToolPistonGroup);
                contentViewModel = toolPistonGroupContentViewModel;
            } // item is DefaultToolPair
            else if (item is IDefaultToolPair)
            {
                var defaultToolPairContentViewModel = new DefaultToolPairContentViewModel();
                defaultToolPairContentViewModel.SetNewItemCopy(item as IDefaultToolPair);
                contentViewModel = defaultToolPairContentViewModel;
            }

            return contentViewModel;
        }

        /// <summary>
        /// Builds a list view for the entity type in eventArgs.ItemsType: a header from the
        /// localization helper and a type-specific collection view model wrapped in
        /// ItemsCollectionContentViewModel. Like the other factories it compares by exact type and
        /// returns null for types without a branch.
        /// </summary>
        private IContentViewModel CreateItemsCollectionContentViewModel(ShowItemsEventArgs eventArgs)
        {
            IContentViewModel contentViewModel = null;

            // items to show are Material's
            if (eventArgs.ItemsType == typeof(IMaterial))
            {
                var header = Localization.GetLocalizedMelradexMessage(60594, "Werkstoffe");
                // The collection receives a lambda rather than the query result, so Repository is
                // queried whenever the collection invokes it, not at this point.
                var materialsCollectionViewModel = new MaterialsCollectionViewModel(() => Repository.GetMaterials());
                contentViewModel = new ItemsCollectionContentViewModel(header, materialsCollectionViewModel);
            } // items to show are Sheet's
            else if (eventArgs.ItemsType == typeof(ISheet))
            {
                var header = Localization.GetLocalizedMelradexMessage(60595, "Bleche");
                var sheetsCollectionViewModel = new SheetsCollectionViewModel(() => Repository.GetSheets());
                contentViewModel = new ItemsCollectionContentViewModel(header, sheetsCollectionViewModel);
            } // items to show are ToolPiston's
            else if (eventArgs.ItemsType == typeof(IToolPiston))
            {
                var header = Localization.GetLocalizedMelradexMessage(60597, "Oberwerkzeuge");
                var toolPistonsCollectionViewModel = new ToolPistonsCollectionViewModel(() => Repository.GetToolPistons());
                contentViewModel = new ItemsCollectionContentViewModel(header, toolPistonsCollectionViewModel);
            } // items to show are ToolDie's
            else if (eventArgs.ItemsType == typeof(IToolDie))
            {
                var header = Localization.GetLocalizedMelradexMessage(60598, "Unterwerkzeuge");
                var toolDiesCollectionViewModel = new ToolDiesCollectionViewModel(() => Repository.GetToolDies());
                contentViewModel = new ItemsCollectionContentViewModel(header, toolDiesCollectionViewModel);
            } // items to show are ToolPistonGroup's
            else if (eventArgs.ItemsType == typeof(IToolPistonGroup))
            {
                var header = Localization.GetLocalizedMelradexMessage(60599, "Oberwerkzeuggruppen");
                var toolPistonGroupsCollectionViewModel = new ToolPistonGroupsCollectionViewModel(() => Repository.GetToolPistonGroups());
                contentViewModel = new ItemsCollectionContentViewModel(header, toolPistonGroupsCollectionViewModel);
            } // items to show are ToolDieGroup's
            else if (eventArgs.ItemsType == typeof(IToolDieGroup))
            {
                var header = Localization.GetLocalizedMelradexMessage(60600, "Unterwerkzeuggruppen");
                var toolDieGroupsCollectionViewModel = new ToolDieGroupsCollectionViewModel(() => Repository.GetToolDieGroups());
                contentViewModel = new ItemsCollectionContentViewModel(header, toolDieGroupsCollectionViewModel);
            } // items to show are Machines
            else if (eventArgs.ItemsType == typeof(IMachine))
            {
                var header = Localization.GetLocalizedMelradexMessage(60602, "Maschinen");
                var machinesCollectionViewModel = new MachinesCollectionViewModel(() => Repository.GetMachines());
                contentViewModel = new ItemsCollectionContentViewModel(header, machinesCollectionViewModel);
            } // items to show are Formulary
            else if (eventArgs.ItemsType == typeof(IFormulary))
            {
                // Formularies need the ShowFormulariesEventArgs subclass to pick one of three
                // assignment lists; plain ShowItemsEventArgs or an assignment outside the three
                // cases leaves contentViewModel null.
                var showFormularyEventArgs = eventArgs as ShowFormulariesEventArgs;

                if (showFormularyEventArgs != null)
                {
                    // Each assignment uses its own collection view model and Repository query, for
                    // example FormularyAssignment.Machine lists GetMachineFormularies.
                    switch (showFormularyEventArgs.Assignment)
                    {
                        case FormularyAssignment.Material:
                            var headerMaterials = Localization.GetLocalizedMelradexMessage(60610, "Formeln für Werkstoffe");
                            var materialFormulariesCollectionViewModel = new MaterialFormulariesCollectionViewModel(() => Repository.GetMaterialFormularies());
                            contentViewModel = new ItemsCollectionContentViewModel(headerMaterials, materialFormulariesCollectionViewModel);
                            break;
                        case FormularyAssignment.Machine:
                            var headerMachine = Localization.GetLocalizedMelradexMessage(60611, "Formeln für Maschinen");
                            var machinesFormulariesCollectionViewModel = new MachineFormulariesCollectionViewModel(() => Repository.GetMachineFormularies());
                            contentViewModel = new ItemsCollectionContentViewModel(headerMachine, machinesFormulariesCollectionViewModel);
                            break;
                        case FormularyAssignment.ToolGroupCombination:
                            var headerToolGroup = Localization.GetLocalizedMelradexMessage(60612, "Formeln für Werkzeuge");
                            var toolGroupFormulariesCollectionViewModel = new ToolGroupFormulariesCollectionViewModel(() => Repository.GetToolGroupCombinationFormularies());
                            contentViewModel = new ItemsCollectionContentViewModel(headerToolGroup, toolGroupFormulariesCollectionViewModel);
                            break;
                    }
                }
            } // items to show are ToolGroupBending's
            else if (eventArgs.ItemsType == typeof(IToolGroupBending))
            {
                var header = Localization.GetLocalizedMelradexMessage(60613, "Werkzeugbezogene Messwerte");
                var toolGroupBendingsCollectionViewModel = new ToolGroupBendingsCollectionViewModel(() => Repository.GetToolGroupBendings());
                contentViewModel = new ItemsCollectionContentViewModel(header, toolGroupBendingsCollectionViewModel);
            } // items to show are MachineBending
            else if (eventArgs.ItemsType == typeof(IMachineBending))
            {
                var header = Localization.GetLocalizedMelradexMessage(60614, "Maschinenbezogene Messwerte");
                var machineBendingsCollectionViewModel = new MachineBendingsCollectionViewModel(() => Repository.GetMachineBendings());
                contentViewModel = new ItemsCollectionContentViewModel(header, machineBendingsCollectionViewModel);
            } // items to show are DefaultToolPair's
            else if (eventArgs.ItemsType == typeof(IDefaultToolPair))
            {
                var header = Localization.GetLocalizedMelradexMessage(60601, "Vorzugswerkzeuge");
                var defaultToolPairsCollectionViewModel = new DefaultToolPairsCollectionViewModel(() => Repository.GetDefaultToolPairs());
                contentViewModel = new ItemsCollectionContentViewModel(header, defaultToolPairsCollectionViewModel);
            }

            // Refresh is called only on a created view model, so the null result for unmatched
            // types passes through to the caller unchanged.
            if (contentViewModel != null)
            {
                contentViewModel.Refresh();
            }

            return contentViewModel;
        }

        /// <summary>
        /// Item content supplies its DeleteCommand and list content its DeleteItemsCommand; if an
        /// object implemented both interfaces the item command would be returned, since it is
        /// checked first. Null content or content of another kind gives null.
        /// </summary>
        private ICommand GetContentDeleteCommand(IContentViewModel contentViewModel)
        {
            if (contentViewModel != null)
            {
                var itemContentViewModel = contentViewModel as IItemContentViewModel;

                if (itemContentViewModel != null)
                    return itemContentViewModel.DeleteCommand;

                var itemsCollectionContentViewModel = contentViewModel as IItemsCollectionContentViewModel;

                if (itemsCollectionContentViewModel != null)
                    return itemsCollectionContentViewModel.DeleteItemsCommand;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetContentDeleteCommand: CopyCommand from item content, CopyItemCommand
        /// from list content, null otherwise.
        /// </summary>
        private ICommand GetContentCopyCommand(IContentViewModel contentViewModel)
        {
            if (contentViewModel != null)
            {
                var itemContentViewModel = contentViewModel as IItemContentViewModel;

                if (itemContentViewModel != null)
                    return itemContentViewModel.CopyCommand;

                var itemsCollectionContentViewModel = contentViewModel as IItemsCollectionContentViewModel;

                if (itemsCollectionContentViewModel != null)
                    return itemsCollectionContentViewModel.CopyItemCommand;
            }

            return null;
        }

        /// <summary>
        /// Only list content has an add command; single item content therefore leaves the outer add
        /// command disabled.
        /// </summary>
        private ICommand GetContentAddCommand(IContentViewModel contentViewModel)
        {
            if (contentViewModel != null)
            {
                var itemsCollectionContentViewModel = contentViewModel as IItemsCollectionContentViewModel;

                if (itemsCollectionContentViewModel != null)
                    return itemsCollectionContentViewModel.AddItemCommand;
            }

            return null;
        }

        /// <summary>
        /// Only list content has a show command, so for item content the outer show command stays
        /// disabled.
        /// </summary>
        private ICommand GetContentShowCommand(IContentViewModel contentViewModel)
        {
            if (contentViewModel != null)
            {
                var itemsCollectionContentViewModel = contentViewModel as IItemsCollectionContentViewModel;

                if (itemsCollectionContentViewModel != null)
                    return itemsCollectionContentViewModel.ShowItemCommand;
            }

            return null;
        }

        /// <summary>
        /// Forwards a CanExecuteChanged of the inner delete command to the outer one so the toolbar
        /// button updates; the three handlers below do the same for copy, add and show.
        /// </summary>
        private void OnContentDeleteCanExecuteChanged(object sender, System.EventArgs e)
        {
            deleteCommand.RaiseCanExecuteChanged();
        }

        private void OnContentCopyCanExecuteChanged(object sender, System.EventArgs e)
        {
            copyCommand.RaiseCanExecuteChanged();
        }

        private void OnContentAddCanExecuteChanged(object sender, System.EventArgs e)
        {
            addCommand.RaiseCanExecuteChanged();
        }

        private void OnContentShowCanExecuteChanged(object sender, System.EventArgs e)
        {
            showCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only when the current content has an inner delete command and that command can
        /// execute with a null parameter. The copy, add and show checks below follow the same
        /// pattern.
        /// </summary>
        private bool CanDeleteAction()
        {
            var contentDeleteCommand = GetContentDeleteCommand(ContentViewModel);

            return contentDeleteCommand != null && contentDeleteCommand.CanExecute(null);
        }

        /// <summary>
        /// The check is repeated because Execute can be reached without a prior CanExecute call;
        /// the inner command is run with a null parameter, matching the parameter used in the
        /// check.
        /// </summary>
        private void DeleteAction()
        {
            if (CanDeleteAction())
            {
                var deleteItemCommand = GetContentDeleteCommand(ContentViewModel);

                if (deleteItemCommand != null)
                    deleteItemCommand.Execute(null);
            }
        }

        private bool CanCopyAction()
        {
            var contentCopyCommand = GetContentCopyCommand(ContentViewModel);

            return contentCopyCommand != null && contentCopyCommand.CanExecute(null);
        }

        private void CopyAction()
        {
            if (CanCopyAction())
            {
                var copyItemCommand = GetContentCopyCommand(ContentViewModel);

                if (copyItemCommand != null)
                    copyItemCommand.Execute(null);
            }
        }

        private bool CanAddAction()
        {
            var contentAddCommand = GetContentAddCommand(ContentViewModel);

            return contentAddCommand != null && contentAddCommand.CanExecute(null);
        }

        private void AddAction()
        {
            if (CanAddAction())
            {
                var addItemCommand = GetContentAddCommand(ContentViewModel);

                if (addItemCommand != null)
                    addItemCommand.Execute(null);
            }
        }

        private bool CanShowAction()
        {
            var contentShowCommand = GetContentShowCommand(ContentViewModel);

            return contentShowCommand != null && contentShowCommand.CanExecute(null);
        }

        private void ShowAction()
        {
            if (CanShowAction())
            {
                var showItemCommand = GetContentShowCommand(ContentViewModel);

                if (showItemCommand != null)
                    showItemCommand.Execute(null);
            }
        }

        /// <summary>
        /// Depends only on HasLastContent from the base class; OnLastContentViewModelChanged raises
        /// the change for it.
        /// </summary>
        private bool CanLastContentAction()
        {
            return HasLastContent;
        }

        /// <summary>
        /// Returns to the previous content. If unsaved data exists the user is asked first; a false
        /// result from SaveUnsavedDataRequest aborts and leaves the current content in place.
        /// </summary>
        private void LastContentAction()
        {
            // The unsaved-data state is resolved from the service locator on each call rather than
            // held in a field.
            var unsavedDataState = ServiceLocator.Current.GetInstance<IUnsavedDataState>();

            if (unsavedDataState.HasUnsavedData)
            {
                if (!unsavedDataState.SaveUnsavedDataRequest())
                {
                    return;
                }
            }

            // The busy state is set before switching so the display reflects the work done by
            // ActivateLastContent.
            BusyState.SetBusy();

            ActivateLastContent();
        }

        /// <summary>
        /// Acts as a veto for closing: if another subscriber already set Cancel, nothing is
        /// checked; otherwise Cancel becomes true when the current content cannot be left.
        /// </summary>
        private void OnClose(CancelEventArgs args)
        {
            if (!args.Cancel)
            {
                var shouldRefreshContentViewModel = false;
                // The refresh flag reported by TryLeaveContentViewModel is not needed when closing
                // and is discarded.
                args.Cancel = !TryLeaveContentViewModel(false, out shouldRefreshContentViewModel);
            }
        }

        /// <summary>
        /// Request closes only after TryLeaveContentViewModel agrees and otherwise sets Cancel for
        /// the publisher; Force clears all content without any check.
        /// </summary>
        private void OnCloseContent(CloseContentEventArgs args)
        {
            switch (args.Request)
            {
                // An already cancelled request is left untouched, so no further check or prompt
                // happens.
                case CloseContentRequest.Request:
                    if (!args.Cancel)
                    {
                        var shouldRefreshContentViewModel = false;

                        if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
                        {
                            ClearContentViewModels();
                        }
                        else
                        {
                            args.Cancel = true;
                        }
                    }

                    break;
                case CloseContentRequest.Force:
                    ClearContentViewModels();
                    break;
            }
        }

        /// <summary>
        /// Opens the given entity for display. Content is replaced only when the current content
        /// can be left; when TryLeaveContentViewModel reports that a refresh is needed, the entity
        /// is reloaded through Repository.LoadEntity&lt;TEntity&gt; before the new view model is
        /// built.
        /// </summary>
        private void OnShowItem<TEntity>(TEntity item) where TEntity : class, ISheetMetalData
        {
            var shouldRefreshContentViewModel = false;

            // The first argument is false here as for show, list, find, report and debug requests;
            // copy and add requests pass true.
            if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                if (shouldRefreshContentViewModel)
                {
                    item = Repository.LoadEntity<TEntity>(item);
                }

                // Assigning ContentViewModel runs the base class logic for changed content, which
                // in turn calls OnContentViewModelChanged.
                ContentViewModel = CreateItemContentViewModel(item);
            }
        }

        /// <summary>
        /// Deletes the given entities after a confirmation prompt and saves once. An empty list
        /// returns at once without a prompt.
        /// </summary>
        private void OnDeleteItems<TEntity>(DeleteItemsEventArgs<TEntity> eventArgs) where TEntity : class, ISheetMetalData
        {
            if (eventArgs.Items.Count == 0)
                return;

            var leaveContentViewModelWithoutCheck = false;

            // When exactly one item is deleted and the open item content shows that same entity,
            // the current content is dropped without asking TryLeaveContentViewModel, since it
            // would be left anyway.
            if (eventArgs.Items.Count == 1 && HasItemContent)
            {
                var itemContentViewModel = ContentViewModel as IItemContentViewModel;

                if (itemContentViewModel != null)
                {
                    // For example deleting the one machine that is open sets the flag true;
                    // deleting a different machine leaves it false so the usual leave check runs.
                    leaveContentViewModelWithoutCheck = itemContentViewModel.IsItem(eventArgs.Items.FirstOrDefault());
                }
            }

            var shouldRefreshContentViewModel = false;

            // With the flag set the || short-circuits, TryLeaveContentViewModel is not called and
            // shouldRefreshContentViewModel stays false, so the entities are then used as passed
            // in.
            if (leaveContentViewModelWithoutCheck || TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                string message = "";

                // One item gets a message naming it when it implements IHasName, otherwise a
                // generic one; several items get a message with their count, for example 3.
                if (eventArgs.Items.Count == 1)
                {
                    var item = eventArgs.Items.FirstOrDefault() as IHasName;

                    if (item != null)
                        message = Localization.GetLocalizedMelradexMessage(60615, "Wollen Sie wirklich das Element '{0}' löschen?", item.Name);
                    else
                        message = Localization.GetLocalizedMelradexMessage(60616, "Wollen Sie wirklich das ausgewählte Element löschen?");
                }
                else
                {
                    message = Localization.GetLocalizedMelradexMessage(60617, "Wollen Sie wirklich die {0} ausgewählten Elemente löschen?", eventArgs.Items.Count);
                }

                // Nothing is removed unless the user confirms; after confirmation the content
                // switches first, then the entities are removed.
                if (RequestProvider.Confirmation(message, ConfirmationType.DeleteDatasets))
                {
                    BusyState.SetBusy();

                    // The open content is cleared entirely only when it showed the deleted item;
                    // otherwise only the last-content entry is cleared and the current content
                    // stays.
                    if (leaveContentViewModelWithoutCheck)
                    {
                        ClearContentViewModels();
                    }
                    else
                    {
                        ClearLastContentViewModel();
                    }

                    foreach (var entity in eventArgs.Items)
                    {
                        var item = entity;

                        // Each entity is reloaded through Repository.LoadEntity<TEntity> when the
                        // leave check asked for a refresh, so Remove works on the reloaded
                        // instance.
                        if (shouldRefreshContentViewModel)
                        {
                            item = Repository.LoadEntity<TEntity>(entity);
                        }

                        // A machine is removed together with its tool list; the tool list is read
                        // before Remove so the reference is taken while the machine is still
                        // attached.
                        var machine = item as IMachine;

                        if (machine != null)
                        {
                            var toolList = machine.ToolList;
                            Repository.Remove(machine);

                            if (toolList != null)
                            {
                                Repository.Remove(toolList);
                            }
                        }
                        else
                        {
                            Repository.Remove(item);
                        }
                    }

                    // All removals are written in a single SaveChanges after the loop.
                    Repository.SaveChanges();

                    // If content is still shown but reports no content any more, ContentViewModel
                    // is set to null.
                    if (HasContent && !ContentViewModel.HasContent)
                    {
                        ContentViewModel = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a copy of the given entity for editing; it passes true to TryLeaveContentViewModel
        /// like OnAddItem and reloads the source entity when a refresh is reported.
        /// </summary>
        private void OnCopyItem<TEntity>(TEntity item) where TEntity : class, ISheetMetalData
        {
            var shouldRefreshContentViewModel = false;

            if (TryLeaveContentViewModel(true, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                if (shouldRefreshContentViewModel)
                {
                    item = Repository.LoadEntity<TEntity>(item);
                }

                ContentViewModel = CreateItemCopyContentViewModel(item);
            }
        }

        /// <summary>
        /// Opens an editor for a new entity of the type in eventArgs; the refresh flag is not used
        /// because no existing entity is loaded.
        /// </summary>
        private void OnAddItem(AddItemEventArgs eventArgs)
        {
            var shouldRefreshContentViewModel = false;

            if (TryLeaveContentViewModel(true, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                ContentViewModel = CreateNewItemContentViewModel(eventArgs);
            }
        }

        /// <summary>
        /// Replaces the content with a list of all entities of the requested type; the result can
        /// be null when CreateItemsCollectionContentViewModel has no branch for the type.
        /// </summary>
        private void OnShowItems(ShowItemsEventArgs eventArgs)
        {
            var shouldRefreshContentViewModel = false;

            if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                ContentViewModel = CreateItemsCollectionContentViewModel(eventArgs);
            }
        }

        /// <summary>
        /// Runs a text search and shows its results; FindByString is called before assignment so
        /// the content already holds results when it becomes current.
        /// </summary>
        private void OnFind(string find)
        {
            var shouldRefreshContentViewModel = false;

            if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                var findResultsContentViewModel = new FindResultsContentViewModel();
                findResultsContentViewModel.FindByString(find);
                ContentViewModel = findResultsContentViewModel;
            }
        }

        /// <summary>
        /// Shows a report or an import report depending on args.Type; both view models take the
        /// title and report from the event.
        /// </summary>
        private void OnReport(ReportEventArgs args)
        {
            var shouldRefreshContentViewModel = false;

            if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                BusyState.SetBusy();

                IContentViewModel contentViewModel = null;

                switch (args.Type)
                {
                    case ReportType.ShowReport:
                        contentViewModel = new ReportContentViewModel(args.Title, args.Report);
                        break;
                    case ReportType.ShowImportReport:
                        contentViewModel = new ImportReportContentViewModel(args.Title, args.Report);
                        break;
                }

                // For any other report type the current content stays as it is, even though the
                // leave check has already passed and the busy state was set.
                if (contentViewModel != null)
                    ContentViewModel = contentViewModel;
            }
        }

        /// <summary>
        /// Shows a diagnostic view selected by eventArgs.ShowContent after the usual leave check;
        /// the ReportViewer case refreshes the new view model before it becomes current.
        /// </summary>
        private void OnDebugShowContent(DebugShowContentEventArgs eventArgs)
        {
            var shouldRefreshContentViewModel = false;

            // Content is assigned only when a view model was created for the requested case.
            if (TryLeaveContentViewModel(false, out shouldRefreshContentViewModel))
            {
                IContentViewModel contentViewModel = null;

                switch (eventArgs.ShowContent)
                {
                    case DebugShowContent.ReportViewer:
                        contentViewModel = new DebugDataGridColumnViewModel();
                        contentViewModel.Refresh();
                        break;

                    case DebugShowContent.PersistenceTest:

                        break;
                }

                if (contentViewModel != null)
                    ContentViewModel = contentViewModel;
            }
        }

        #endregion //private methods
    }
}
