/*
 * Edits one tool die. Name and group editing is done by property view models bound to the item,
 * and a child collection lists the default tool pairs that belong to it. The new,
 * new-with-group/list and copy paths each create the die, add it to the repository, and only then
 * pass it to the base SetNewItem. Group add and delete events re-announce AllToolDieGroups so
 * bound lists requery it, and Clear drops those subscriptions. The two commands re-evaluate when
 * editing is toggled, and the show-group command also re-evaluates when the item's group changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    public class ToolDieContentViewModel : ItemContentViewModel<IToolDie>
    {
        #region - Konstruktor -

        public ToolDieContentViewModel()
        {
            // Input is limited to valid-name characters, and whitespace at both ends is removed.
            NameViewModel = new NamePropertyViewModel()
            {
                AllowedStringCharacteristics = StringCharacteristics.ValidName,
                AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
            };

            ToolDieGroupViewModel = new SelectionPropertyViewModel();

            // Each sub view model, and CollectionAssignment, is registered with
            // DataErrorInfoBehavior under a selector for the property that exposes it.
            DataErrorInfoBehavior.Add(NameViewModel, () => NameViewModel);
            DataErrorInfoBehavior.Add(ToolDieGroupViewModel, () => ToolDieGroupViewModel);

            DataErrorInfoBehavior.Add(() => CollectionAssignment);

            showToolDieGroupCommand = new DelegateCommand(ShowToolDieGroupAction, CanShowToolDieGroupAction);

            addDefaultToolPairCommand = new DelegateCommand(AddDefaultToolPairAction, CanAddDefaultToolPairAction);

            // One delegate instance is kept in a field so Clear can hand the same reference to
            // Unsubscribe. A second lambda would be a different delegate and would not match the
            // subscription.
            toolDieGroupsChangedAction = m => OnPropertyChanged(() => AllToolDieGroups);

            // The collection loads every default tool pair from the repository, and the filter
            // keeps only pairs whose ToolDie is the current item. While no item is loaded, the
            // filter rejects every pair.
            defaultToolPairsCollectionViewModel = new DefaultToolPairsCollectionViewModel(() => Repository.GetDefaultToolPairs())
            {
                ItemFilter = item => HasItem ? Item == item.ToolDie : false
            };

            // Subscriptions are made only outside design mode. ThreadOption.UIThread delivers the
            // notification on the UI thread, where bindings read it.
            if (!Infrastructure.MockUps.DesignMode.IsInDesignMode)
            {
                EventAggregator.GetEvent<ItemDeletedEvent<IToolDieGroup>>().Subscribe(toolDieGroupsChangedAction, ThreadOption.UIThread);
                EventAggregator.GetEvent<ItemAddedEvent<IToolDieGroup>>().Subscribe(toolDieGroupsChangedAction, ThreadOption.UIThread);
            }
        }

        #endregion

        #region - Eigenschaften -

        public override string Title
        {
            get { return Localization.GetLocalizedMelradexMessage(60640, "Unterwerkzeug"); }
        }

        public virtual NamePropertyViewModel NameViewModel { get; private set; }

        public virtual SelectionPropertyViewModel ToolDieGroupViewModel { get; private set; }

        public IIsCheckedBehavior CollectionAssignment { get; set; }

        public System.Windows.Input.ICommand ShowToolDieGroupCommand
        {
            get { return showToolDieGroupCommand; }
        }
        private readonly DelegateCommand showToolDieGroupCommand;

        public System.Windows.Input.ICommand AddDefaultToolPairCommand
        {
            get { return addDefaultToolPairCommand; }
        }
        private DelegateCommand addDefaultToolPairCommand;

        public ICollection<IToolDieGroup> AllToolDieGroups
        {
            get 
            {
                // Each read queries the repository again and builds a new list, so a bare change
                // notification is enough for bindings to see added or removed groups.
                var toolDieGroups = Repository.GetToolDieGroups().ToList();
                // string.Compare is culture-based rather than alphanumeric, so "G10" sorts before
                // "G2" here, while the group selection below uses AlphaNumericComparer and puts
                // "G2" first.
                toolDieGroups.Sort((a, b) => string.Compare(a.Name, b.Name));
                return toolDieGroups;
            }
        }

        public DefaultToolPairsCollectionViewModel DefaultToolPairsCollection
        {
            // Without an item, bindings receive null instead of an empty filtered list.
            get { return HasItem ? defaultToolPairsCollectionViewModel : null; }
        }
        private readonly DefaultToolPairsCollectionViewModel defaultToolPairsCollectionViewModel;
        #endregion

        #region - Methoden -

        /// <summary>
        /// Resets each sub view model and the pair list, then unsubscribes both group events using
        /// the stored delegate.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            NameViewModel.Clear();
            ToolDieGroupViewModel.Clear();
            defaultToolPairsCollectionViewModel.Clear();
            EventAggregator.GetEvent<ItemDeletedEvent<IToolDieGroup>>().Unsubscribe(toolDieGroupsChangedAction);
            EventAggregator.GetEvent<ItemAddedEvent<IToolDieGroup>>().Unsubscribe(toolDieGroupsChangedAction);
        }

        public override void Refresh()
        {
            base.Refresh();
            NameViewModel.Refresh();
            ToolDieGroupViewModel.Refresh();
            defaultToolPairsCollectionViewModel.Refresh();
        }

        /// <summary>
        /// Starts a die with no group and no tool list.
        /// </summary>
        public void SetNewItem()
        {
            SetNewItem(null, null);
        }

        /// <summary>
        /// The group may be null, and the tool list is only added when given. The die is added to
        /// the repository before base.SetNewItem, so repository queries made afterwards include it.
        /// </summary>
        public void SetNewItem(IToolDieGroup toolDieGroup, IToolList toolList)
        {
            var toolDie = Repository.CreateToolDie(Localization.GetLocalizedMelradexMessage(60641, "Neues Unterwerkzeug"));
            toolDie.ToolDieGroup = toolDieGroup;
            if (toolList != null)
            {
                toolDie.ToolLists.Add(toolList);
            }

            Repository.Add(toolDie);
            base.SetNewItem(toolDie);
        }

        public void SetNewItemCopy(IToolDie item)
        {
            var newItem = item.Copy();
            // For example, copying a die named "A" with the default format gives "Kopie von A".
            newItem.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);
            Repository.Add(newItem);
            base.SetNewItem(newItem);
        }

        /// <summary>
        /// CanAddDefaultToolPairAction reads IsEditingEnabled, so toggling editing must make both
        /// commands query their CanExecute again.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();
            showToolDieGroupCommand.RaiseCanExecuteChanged();
            addDefaultToolPairCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSetPropertiesFromItem()
        {
            if (HasItem)
            {
                // The pairs list is refreshed before the change notification at the end, so
                // bindings read the filtered list for the new item.
                defaultToolPairsCollectionViewModel.Refresh();

                // Names of all other dies are passed in. IsItem excludes the current item, so its
                // own name is not in the list.
                NameViewModel.SetNames(Repository.GetToolDies().Where(toolDie => !IsItem(toolDie)).Select(toolDie => toolDie.Name));
                NameViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.Name));

                ToolDieGroupViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup));
                // Choices are shown by name and ordered with AlphaNumericComparer, so "G2"
                // precedes "G10".
                ToolDieGroupViewModel.SetValuesSource(Repository.GetToolDieGroups(), toolDieGroup => toolDieGroup.Name, (toolDieGroup1, toolDieGroup2) => AlphaNumericComparer.Comparer(toolDieGroup1.Name, toolDieGroup2.Name));

                // This notification is raised after binding because DefaultToolPairsCollection is
                // null until HasItem is true.
                OnPropertyChanged(() => DefaultToolPairsCollection);
            }
        }

        /// <summary>
        /// Only an ordinal match on ToolDieGroup triggers a requery, since that is the one item
        /// property CanShowToolDieGroupAction reads.
        /// </summary>
        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
            string toolDieGroupPropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup);

            if (itemPropertyName.Equals(toolDieGroupPropertyName, StringComparison.Ordinal) && showToolDieGroupCommand != null)
            {
                showToolDieGroupCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Returns true only when an item is loaded and it has a group.
        /// </summary>
        private bool CanShowToolDieGroupAction()
        {
            if (HasItem && Item.ToolDieGroup != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The condition is checked again because Execute can be called without a prior CanExecute.
        /// The item's group is then published on ShowItemEvent.
        /// </summary>
        private void ShowToolDieGroupAction()
        {
            if (CanShowToolDieGroupAction())
            {
                EventAggregator.GetEvent<ShowItemEvent<IToolDieGroup>>().Publish(Item.ToolDieGroup);
            }
        }

        private bool CanAddDefaultToolPairAction()
        {
            return HasItem && IsEditingEnabled;
        }

        /// <summary>
        /// Publishes an AddItemEvent carrying the current die, using the aggregator resolved from
        /// ServiceLocator.
        /// </summary>
        private void AddDefaultToolPairAction()
        {
            if (CanAddDefaultToolPairAction())
            {
                ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.PubSubEvents.IEventAggregator>().GetEvent<AddItemEvent>().Publish(new AddDefaultToolPairEventArgs(Item));
            }
        }

        #region - Delegates -
        /// <summary>
        /// Shared by the subscribe and unsubscribe calls for both the added-group and deleted-group
        /// events.
        /// </summary>
        readonly Action<IToolDieGroup> toolDieGroupsChangedAction;
        #endregion
        #endregion
    }
}
