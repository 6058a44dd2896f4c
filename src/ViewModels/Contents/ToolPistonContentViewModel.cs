/*
 * Edits one tool piston item: it validates the name, lets the user pick a group from the
 * repository, and lists the default tool pairs that reference the piston. It also offers commands
 * to show the assigned group or to request a new default tool pair. The constructor builds the
 * property view models, registers them for error reporting and creates the commands. Outside
 * design mode it subscribes to group added and deleted events so that AllToolPistonGroups is
 * re-raised. OnSetPropertiesFromItem binds the property view models to the current Item, and Clear
 * resets them and drops both subscriptions. The SetNewItem and SetNewItemCopy methods create or
 * copy a piston, add it to the repository and then pass it to the base SetNewItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
  public class ToolPistonContentViewModel : ItemContentViewModel<IToolPiston>
  {
    /// <summary>
    /// Kept in a field so that the same delegate instance is passed to Subscribe in the constructor
    /// and to Unsubscribe in Clear.
    /// </summary>
    private readonly Action<IToolPistonGroup> toolPistonGroupsChangedAction;
    private readonly DelegateCommand showToolPistonGroupCommand;
    private readonly DefaultToolPairsCollectionViewModel defaultToolPairsCollectionViewModel;
    private DelegateCommand addDefaultToolPairCommand;

    public ToolPistonContentViewModel()
    {
      NameViewModel = new NamePropertyViewModel
      {
        AllowedStringCharacteristics = StringCharacteristics.ValidName,
        AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces,
      };

      ToolPistonGroupViewModel = new SelectionPropertyViewModel();

      DataErrorInfoBehavior.Add<NamePropertyViewModel>(NameViewModel, () => NameViewModel);
      DataErrorInfoBehavior.Add<SelectionPropertyViewModel>(ToolPistonGroupViewModel, () => ToolPistonGroupViewModel);
      // Unlike the two lines above, only a getter is registered, because CollectionAssignment is a
      // settable property and may be replaced after construction.
      DataErrorInfoBehavior.Add<IIsCheckedBehavior>(() => CollectionAssignment);

      showToolPistonGroupCommand = new DelegateCommand(ShowToolPistonGroupAction, CanShowToolPistonGroupAction);
      addDefaultToolPairCommand = new DelegateCommand(AddDefaultToolPairAction, CanAddDefaultToolPairAction);

      // The event payload is ignored. Any added or deleted group only raises change notification,
      // so bindings read AllToolPistonGroups again and get a fresh repository query.
      toolPistonGroupsChangedAction = _ => OnPropertyChanged(() => AllToolPistonGroups);

      // The collection pulls all default tool pairs from the repository on each refresh, and the
      // filter keeps only pairs whose ToolPiston is the current Item. With no item, the filter
      // rejects every pair.
      defaultToolPairsCollectionViewModel = new DefaultToolPairsCollectionViewModel(() => Repository.GetDefaultToolPairs())
      {
        ItemFilter = item => (HasItem ? Item == item.ToolPiston : false)
      };

      if (!DesignMode.IsInDesignMode)
      {
        // UIThread delivery makes sure the property change notification is raised on the UI
        // thread, even when the event is published elsewhere.
        EventAggregator.GetEvent<ItemDeletedEvent<IToolPistonGroup>>().Subscribe(toolPistonGroupsChangedAction, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        EventAggregator.GetEvent<ItemAddedEvent<IToolPistonGroup>>().Subscribe(toolPistonGroupsChangedAction, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
      }
    }

    public override string Title { get { return Localization.GetLocalizedMelradexMessage(60644, "Oberwerkzeug"); } }

    public virtual NamePropertyViewModel NameViewModel { get; private set; }

    public virtual SelectionPropertyViewModel ToolPistonGroupViewModel { get; private set; }

    public IIsCheckedBehavior CollectionAssignment { get; set; }

    public ICommand ShowToolPistonGroupCommand { get { return showToolPistonGroupCommand; } }

    public ICommand AddDefaultToolPairCommand { get { return addDefaultToolPairCommand; } }

    public ICollection<IToolPistonGroup> AllToolPistonGroups
    {
      get
      {
        var toolPistonGroups = Repository.GetToolPistonGroups().ToList();
        // A new sorted list is built on every get, ordered by Name with culture-sensitive
        // string.Compare. For example, "Group 10" sorts before "Group 2".
        toolPistonGroups.Sort((a, b) => string.Compare(a.Name, b.Name));

        return toolPistonGroups;
      }
    }

    /// <summary>
    /// Returns null while no item is set, so a bound view has no collection to show.
    /// </summary>
    public DefaultToolPairsCollectionViewModel DefaultToolPairsCollection { get { return HasItem ? defaultToolPairsCollectionViewModel : null; } }

    public override void Clear()
    {
      base.Clear();

      NameViewModel.Clear();
      ToolPistonGroupViewModel.Clear();
      defaultToolPairsCollectionViewModel.Clear();

      // The constructor is the only place that subscribes, so after Clear this instance no longer
      // re-raises AllToolPistonGroups when groups change.
      EventAggregator.GetEvent<ItemDeletedEvent<IToolPistonGroup>>().Unsubscribe(toolPistonGroupsChangedAction);
      EventAggregator.GetEvent<ItemAddedEvent<IToolPistonGroup>>().Unsubscribe(toolPistonGroupsChangedAction);
    }

    public override void Refresh()
    {
      base.Refresh();

      NameViewModel.Refresh();
      ToolPistonGroupViewModel.Refresh();
      defaultToolPairsCollectionViewModel.Refresh();
    }

    public void SetNewItem()
    {
      SetNewItem(null, null);
    }

    public void SetNewItem(IToolPistonGroup toolPistonGroup, IToolList toolList)
    {
      var newItem = Repository.CreateToolPiston(Localization.GetLocalizedMelradexMessage(60645, "Neues Oberwerkzeug"));
      newItem.ToolPistonGroup = toolPistonGroup;
      // A null group is assigned as is, but a null tool list is skipped so the ToolLists
      // collection stays empty.
      if (toolList != null)
      {
        newItem.ToolLists.Add(toolList);
      }
      // The piston is added to the repository before it becomes the current item, so repository
      // queries made while setting properties already include it.
      Repository.Add(newItem);
      SetNewItem(newItem);
    }

    public void SetNewItemCopy(IToolPiston item)
    {
      var copy = item.Copy();
      // For example, a copy of "Stempel A" with the default template becomes "Kopie von Stempel
      // A". The name is not checked against existing names here.
      copy.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);

      Repository.Add(copy);
      SetNewItem(copy);
    }

    protected override void OnEditEnabledChanged()
    {
      base.OnEditEnabledChanged();

      // AddDefaultToolPair depends on IsEditingEnabled, so its CanExecute must be re-evaluated
      // whenever editing mode changes.
      showToolPistonGroupCommand.RaiseCanExecuteChanged();
      addDefaultToolPairCommand.RaiseCanExecuteChanged();
    }

    protected override void OnSetPropertiesFromItem()
    {
      if (HasItem)
      {
        defaultToolPairsCollectionViewModel.Refresh();

        // The names of all other tool pistons are passed in, leaving out the current item itself
        // through IsItem.
        NameViewModel.SetNames(Repository.GetToolPistons().Where(toolPiston => (!IsItem(toolPiston))).Select(toolPiston => toolPiston.Name));
        NameViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.Name));

        ToolPistonGroupViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup));
        // Unlike AllToolPistonGroups, the selectable values here are ordered with the shared
        // AlphaNumericComparer on Name.
        ToolPistonGroupViewModel.SetValuesSource(Repository.GetToolPistonGroups(), toolPistonGroup => toolPistonGroup.Name, (toolPistonGroup1, toolPistonGroup2) => Melradex.Software.Shared.Cad.Common.Comparer.AlphaNumericComparer.Comparer(toolPistonGroup1.Name, toolPistonGroup2.Name));
      }
    }

    protected override void OnItemPropertyChanged(string itemPropertyName)
    {
      var toolPistonGroupPropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup);

      // The property name is matched ordinally. Only a change of ToolPistonGroup affects whether
      // the show command can run.
      if (itemPropertyName.Equals(toolPistonGroupPropertyName, StringComparison.Ordinal) && showToolPistonGroupCommand != null)
      {
        showToolPistonGroupCommand.RaiseCanExecuteChanged();
      }
    }

    private bool CanShowToolPistonGroupAction()
    {
      return HasItem && Item.ToolPistonGroup != null;
    }

    private void ShowToolPistonGroupAction()
    {
      // The condition is checked again here, so running the command without an item or without a
      // group publishes nothing.
      if (CanShowToolPistonGroupAction())
      {
        EventAggregator.GetEvent<ShowItemEvent<IToolPistonGroup>>().Publish(Item.ToolPistonGroup);
      }
    }

    private bool CanAddDefaultToolPairAction()
    {
      return HasItem && IsEditingEnabled;
    }

    private void AddDefaultToolPairAction()
    {
      if (CanAddDefaultToolPairAction())
      {
        // Publishes a generic AddItemEvent carrying the current piston, so the default tool pair
        // is not created by this class.
        ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.PubSubEvents.IEventAggregator>().GetEvent<AddItemEvent>().Publish(new AddDefaultToolPairEventArgs(Item));
      }
    }
  }
}
