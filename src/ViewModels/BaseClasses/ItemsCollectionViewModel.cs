#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
	/// <summary>
	/// Keeps two lists of item view models: AllItems holds one per stored record, and Items is the
	/// subset that passes ItemFilter while IsFilterActive is set. Selection, the commands and
	/// HasSelectedItems read only Items, so a selected record that the filter hides is never shown,
	/// copied or deleted.
	/// </summary>
	public abstract class ItemsCollectionViewModel<TEntity>
		: ViewModelBase, IItemsCollectionViewModel
		where TEntity : class, ISheetMetalData
	{
		#region Fields

		private readonly ObservableCollection<CollectionItemViewModel<TEntity>> allItems =
			new ObservableCollection<CollectionItemViewModel<TEntity>>();

		private readonly ObservableCollection<CollectionItemViewModel<TEntity>> filteredItems =
			new ObservableCollection<CollectionItemViewModel<TEntity>>();

		/// <summary>
		/// The handlers are stored in fields so that the same delegate instances that are added can
		/// later be removed; a fresh method-group delegate would also compare equal, but one shared
		/// instance keeps add and remove matched.
		/// </summary>
		private readonly NotifyCollectionChangedEventHandler itemsViewChangedHandler;
		private readonly PropertyChangedEventHandler itemChangedHandler;

		private bool isFilterActive = true;
		private bool showItemsOnly;

		private Func<ICollection<TEntity>> getItemsFunction;

		private ItemDeletedEvent<TEntity> itemDeletedEvent;
		private ItemAddedEvent<TEntity> itemAddedEvent;
		private SubscriptionToken itemDeletedEventSubscriptionToken;
		private SubscriptionToken itemAddedEventSubscriptionToken;
		private DelegateCommand addItemCommand;
		private DelegateCommand showItemCommand;
		private DelegateCommand copyItemCommand;
		private DelegateCommand deleteItemsCommand;

		#endregion

		#region Constructor

		public ItemsCollectionViewModel()
		{
			//
			//  Initalize all event hanlers.
			//
			itemsViewChangedHandler = OnFilteredItemsCollectionChanged;
			// Property changes are tracked only for members of the filtered list, so selection on
			// items hidden by the filter raises no command updates.
			itemChangedHandler = OnItemPropertyChanged;

			//
			//  Wire all event handlers together.
			//
			filteredItems.CollectionChanged += itemsViewChangedHandler;

			//
			//  Initialize all delegate commands.
			//
			addItemCommand = new DelegateCommand(AddItem, CanAddItem);
			showItemCommand = new DelegateCommand(ShowItem, CanShowItem);
			copyItemCommand = new DelegateCommand(CopyItem, CanCopyItem);
			deleteItemsCommand = new DelegateCommand(DeleteItems, CanDeleteItems);

			//
			//  Subscribe to all item-related events.
			//
			if (!DesignMode.IsInDesignMode)
			{
				// Both subscriptions use ThreadOption.UIThread because the handlers change
				// observable collections bound to the view, which WPF only allows on the
				// dispatcher thread. In design mode no aggregator is queried, so both events stay
				// null and Clear skips unsubscribing.
				itemDeletedEvent = EventAggregator.GetEvent<ItemDeletedEvent<TEntity>>();
				itemDeletedEventSubscriptionToken =
					itemDeletedEvent.Subscribe(OnItemDeleted, ThreadOption.UIThread);

				itemAddedEvent = EventAggregator.GetEvent<ItemAddedEvent<TEntity>>();
				itemAddedEventSubscriptionToken =
				itemAddedEvent.Subscribe(OnItemAdded, ThreadOption.UIThread);
			}
		}

		#endregion

		#region Properties

		#region IItemsCollectionViewModel Properties

		/// <summary>
		///     An enumerable of <see cref="CollectionItemViewModel{TEntity}" /> members
		///     containing all <see cref="Items" /> that met the filter criteria for the
		///     collection.
		/// </summary>
		public ObservableCollection<CollectionItemViewModel<TEntity>> Items
		{
			get { return filteredItems; }
		}

		/// <summary>
		///     An enumerable of <see cref="CollectionItemViewModel{TEntity}" /> members
		///     containing all the <see cref="Items" /> for this collection.
		/// </summary>
		public ObservableCollection<CollectionItemViewModel<TEntity>> AllItems
		{
			get { return allItems; }
		}

		/// <summary>
		///     Identifies if the collection <see cref="AllItems" /> has data.
		/// </summary>
		public bool HasItems
		{
			get { return allItems.Count > 0; }
		}

		/// <summary>
		///     Determines if the current <see cref="ItemFilter" /> is being applied.
		/// </summary>
		public bool IsFilterActive
		{
			get { return isFilterActive; }
			set
			{
				if (isFilterActive != value)
				{
					isFilterActive = value;

					// The filtered list is rebuilt before the change is announced, so bindings
					// that react to IsFilterActive already see the new Items.
					UpdateFilteredItems();

					OnPropertyChanged(() => IsFilterActive);
				}
			}
		}

		/// <summary>
		///     Determines if the collection is to show only the items
		///     that the user wants to see.
		/// </summary>
		public bool ShowItemsOnly
		{
			get { return showItemsOnly; }
			set
			{
				if (showItemsOnly != value)
				{
					showItemsOnly = value;

					OnPropertyChanged(() => ShowItemsOnly);
				}
			}
		}

		/// <summary>
		///     The filter to apply to the items.
		/// </summary>
		public Predicate<TEntity> ItemFilter { get; set; }

		/// <summary>
		///     The function to be called to get the items to be put into 
		///     the <see cref="Items" /> property.
		/// </summary>
		public virtual Func<ICollection<TEntity>> GetItemsFunction
		{
			get { return getItemsFunction; }
			set { getItemsFunction = value; }
		}

		/// <summary>
		///     Identifies if the collection has items selected.
		/// </summary>
		public bool HasSelectedItems
		{
			get
			{
				var result = false;
				foreach (var viewModel in Items)
					if (viewModel.IsSelected)
					{
						result = true;
						break;
					}

				return result;
			}
		}

		/// <summary>
		///     Identifies if only a single item is selected within the collection.
		/// </summary>
		public bool HasSingleSelectedItem
		{
			get
			{
				// Stops at the second selected item, so the answer is true only for exactly one,
				// and false for none or two or more.
				var hasSelectedItem = false;
				foreach (var viewModel in Items)
					if (viewModel.IsSelected)
					{
						//
						//  Since a previous item has been selected, then stop
						//  checking and return false.
						//
						if (hasSelectedItem)
							return false;

						hasSelectedItem = true;
					}

				return hasSelectedItem;
			}
		}

		#endregion

		#region ICollectionViewModel Properties

		/// <summary>
		///     The command used whenever a new item needs to be added to
		///     the back store.
		/// </summary>
		public ICommand AddItemCommand
		{
			get { return addItemCommand; }
		}

		/// <summary>
		///     The command used whenever a need arises to show the 
		///     selected item within the collection.
		/// </summary>
		public ICommand ShowItemCommand
		{
			get { return showItemCommand; }
		}

		/// <summary>
		///     The command used whenever a need arises to copy the
		///     selected <see cref="CollectionItemViewModel{TEntity}" />
		///     within the collection.
		/// </summary>
		public ICommand CopyItemCommand
		{
			get { return copyItemCommand; }
		}

		/// <summary>
		///     The command used whenever a need arises to delete the
		///     selected set of <see cref="CollectionItemViewModel{TEntity}" />
		///     members within the collection.
		/// </summary>
		public ICommand DeleteItemsCommand
		{
			get { return deleteItemsCommand; }
		}

		/// <summary>
		///     The view model type.
		/// </summary>
		public virtual Type ViewModelType
		{
			get { return GetType(); }
		}

		#endregion

		#region Private Properties

		/// <summary>
		///     Returns the set of selected items within the collection <see cref="Items" />.
		///     Note that only items passing the current filter are considered.
		/// </summary>
		protected ICollection<CollectionItemViewModel<TEntity>> SelectedItems
		{
			get
			{
				var result = new Collection<CollectionItemViewModel<TEntity>>();

				foreach (var viewModel in Items)
					if (viewModel.IsSelected)
						result.Add(viewModel);

				return result;
			}
		}

		#endregion

		#endregion

		#region Methods

		#region IItemsCollectionViewModel Methods

		/// <summary>
		///     Sets the collection <see cref="AllItems" /> and <see cref="Items" />
		///     to the given enumerable.
		/// </summary>
		/// <param name="items">The enumerable to set as the collection items.</param>
		public virtual void SetItems(ICollection<TEntity> items)
		{
			//
			//  Determine if items were empty prior to set, so that
			//  we can detect whether the items were cleared and then
			//  set and want to raise their property changes correctly.
			//
			var hadItems = HasItems;

			//
			//  Clear all previous items.
			//
			foreach (var itemViewModel in allItems)
				itemViewModel.Clear();

			// allItems is cleared before UpdateFilteredItems clears filteredItems, so the Reset
			// handler finds allItems already empty and never removes handlers from the old item
			// view models; those view models are only released through their own Clear.
			allItems.Clear();

			//
			//  Pre-order and reset the items.
			//
			var orderedItems = items != null ? PreOrderItems(items) : Enumerable.Empty<TEntity>();

			// Items keep the order that PreOrderItems returns; AddItem later appends at the end
			// without re-sorting.
			foreach (var item in orderedItems)
			{
				//
				//  Set the new collection item view model
				//  and add it to the list.
				//
				var newViewModel = CreateItemViewModel();
				newViewModel.SetItem(item);

				allItems.Add(newViewModel);
			}

			//
			//  Update the filtered items.
			//
			UpdateFilteredItems();

			//
			//  Raise any properties that have been changed due to
			//  the set call.
			//
			if (hadItems != HasItems)
				OnPropertyChanged(() => HasItems);
		}

		/// <summary>
		///     Removes the given item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <returns>True if the item was removed, false if it was not.</returns>
		public virtual bool RemoveItem(TEntity item)
		{
			CollectionItemViewModel<TEntity> removedViewModel = null;

			foreach (var viewModel in allItems)
				//
				//  Remove the first view model that either holds no item
				//  or holds the item specified.
				//
				if (!viewModel.HasItem || viewModel.IsItem(item))
				{
					removedViewModel = viewModel;
					break;
				}

			if (removedViewModel != null)
			{
				//
				//  Remove it from both collections.
				//
				allItems.Remove(removedViewModel);
				// Removing from filteredItems raises Remove, which unhooks the item's property
				// handler; when the item was filtered out the call does nothing and returns false.
				filteredItems.Remove(removedViewModel);

				//
				//  Clear it out for good measure.
				//
				removedViewModel.Clear();

				//
				//  Raise the property changed events.
				//
				if (!HasItems)
					OnPropertyChanged(() => HasItems);

				//
				//  Return successful result.
				//
				return true;
			}

			return false;
		}

		/// <summary>
		///     Refreshes the item collection.
		/// </summary>
		public virtual void Refresh()
		{
			//
			//  Set the items as per the function, if applicable.
			//
			if (GetItemsFunction != null)
				SetItems(GetItemsFunction());

			//
			//  Otherwise, refresh all item view models one at a time.
			//
			else
				foreach (var viewModel in allItems)
					viewModel.Refresh();
		}

		#endregion

		#region ViewModelBase Methods

		/// <summary>
		///     Called when this view model is about to be removed from view and
		///     will be need its resources cleared out since they will no longer
		///     be needed.
		///     View models are instantiated when their containing shells are
		///     first created, but they are not cleared (nor destroyed)
		///     until their parent shell is removed.
		/// </summary>
		public override void Clear()
		{
			//
			//  Call the base's version.
			//
			base.Clear();

			//
			//  Clear all item view models.
			//
			filteredItems.Clear();
			// filteredItems is cleared first while allItems still holds every item, so the Reset
			// handler unhooks all of them before allItems is emptied.
			foreach (var viewModel in allItems)
				viewModel.Clear();

			allItems.Clear();

			//
			//  Notify property changes that can now be false.
			//
			OnPropertyChanged(() => HasItems);

			//
			//  Unsubscribe from events.
			//
			if (itemDeletedEvent != null)
				itemDeletedEvent.Unsubscribe(itemDeletedEventSubscriptionToken);

			// After Clear this instance no longer hears ItemAdded or ItemDeleted, so it must not
			// be reused without being constructed again.
			if (itemAddedEvent != null)
				itemAddedEvent.Unsubscribe(itemAddedEventSubscriptionToken);
		}

		#endregion

		#region IContentViewModel Methods

		/// <summary>
		///     Adds the given item to the backstore.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public virtual void AddItem(TEntity item)
		{
			//
			//  Check to see if it is already in the collection, if so,
			//  then there is nothing to add.
			//
			foreach (var itemViewModel in allItems)
				if (itemViewModel.IsItem(item))
					return;

			//
			//  First create a new collection item.
			//
			{
				var newItemViewModel = CreateItemViewModel();
				newItemViewModel.SetItem(item);

				//
				//  We need to see if items were empty so that we can possibly
				//  notify property changes for updating.
				//
				var hadItems = HasItems;

				//
				//  Add the item to the collection (and to the filtered collection if it
				//  is in fact the given filter).
				//
				allItems.Add(newItemViewModel);

				// The item is placed in the filtered list only when it passes the filter; it is
				// still kept in AllItems either way.
				if (isFilterActive && ItemFilter != null)
					TryAddItemToFilteredItems(newItemViewModel);
				else
					filteredItems.Add(newItemViewModel);

				//
				//  Determine if items were empty prior to set, so that
				//  we can detect whether the items were cleared and then
				//  set and want to raise their property changes correctly.
				//
				if (hadItems != HasItems)
					OnPropertyChanged(() => HasItems);
			}
		}

		/// <summary>
		///     Updates the filtered items based upon the current filter setting.
		/// </summary>
		public void UpdateFilteredItems()
		{
			// The Clear raises Reset, which unhooks every item in allItems; the adds that follow
			// hook again only the items that pass.
			filteredItems.Clear();

			if (IsFilterActive && ItemFilter != null)
				foreach (var itemViewModel in allItems)
					TryAddItemToFilteredItems(itemViewModel);
			else
				foreach (var itemViewModel in allItems)
					filteredItems.Add(itemViewModel);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		///     Creates a new collection item view model for this collection.
		/// </summary>
		/// <returns>The newly created collection item view model.</returns>
		protected abstract CollectionItemViewModel<TEntity> CreateItemViewModel();

		/// <summary>
		///     Determines if a new material entry can be added at the current
		///     time.
		/// </summary>
		/// <returns>True if it can be added, false if it cannot be.</returns>
		protected virtual bool CanAddItem()
		{
			// IsEditingEnabled comes from the base class; OnEditEnabledChanged raises
			// CanExecuteChanged on this command so that a binding re-reads this value.
			return IsEditingEnabled ? true : false;
		}

		/// <summary>
		///     Executes once the <see cref="AddItemCommand" /> is invoked.
		/// </summary>
		protected virtual void AddItem()
		{
			//
			//  Ensure we can execute this command.
			//
			if (!CanAddItem())
				return;

			// Only the entity type is published; the new record itself arrives later through
			// ItemAddedEvent, which calls AddItem(TEntity).
			EventAggregator.GetEvent<AddItemEvent>().Publish(new AddItemEventArgs(typeof(TEntity)));
		}

		/// <summary>
		///     Determines if a the selected item in the collection can
		///     be shown from the back store.
		/// </summary>
		/// <returns>True if an item can be shown, false if it cannot be.</returns>
		protected virtual bool CanShowItem()
		{
			//
			//  For showing an item, only a single one must be selected within
			//  this collection.
			//
			return HasSingleSelectedItem;
		}

		/// <summary>
		///     Executes once the <see cref="ShowItemCommand" /> is invoked.
		/// </summary>
		protected virtual void ShowItem()
		{
			//
			//  Ensure we can execute this command.
			//
			if (!CanShowItem())
				return;

			var selectedItems = SelectedItems;
			// The count is checked again because SelectedItems is rebuilt from Items and the
			// selection can change between CanShowItem and here.
			if (selectedItems.Count == 1)
			{
				//
				//  Obtain the item view model.
				//
				var itemViewModel = selectedItems.First();
				if (itemViewModel.HasItem)
					EventAggregator.GetEvent<ShowItemEvent<TEntity>>().Publish(itemViewModel.Item);
			}
		}

		/// <summary>
		///     Determines if an item can be copied within the collection
		///     at the current time.
		/// </summary>
		/// <returns>True if an item can be copied, false if it cannot be.</returns>
		protected virtual bool CanCopyItem()
		{
			//
			//  For copying an item, only a single one must be selected within this
			//  collection and a copy can be done if editing is enabled.
			//
			return IsEditingEnabled && HasSingleSelectedItem;
		}

		/// <summary>
		///     Executes once the <see cref="CopyItemCommand" /> is invoked.
		/// </summary>
		protected virtual void CopyItem()
		{
			//
			//  Ensure we can execute this command.
			//
			if (!CanCopyItem())
				return;

			var selectedItems = SelectedItems;
			if (selectedItems.Count == 1)
			{
				//
				//  Obtain the item view model.
				//
				var itemViewModel = selectedItems.First();
				if (itemViewModel.HasItem)
					EventAggregator.GetEvent<CopyItemEvent<TEntity>>().Publish(itemViewModel.Item);
			}
		}

		/// <summary>
		///     Determines if the selected items can be deleted from within the collection
		///     at the current time.
		/// </summary>
		/// <returns>True if the items can be deleted, false if it cannot be.</returns>
		protected virtual bool CanDeleteItems()
		{
			//
			//  For deleting items, at least one item must be selected, and the
			//  editing must be enabled.
			//
			return IsEditingEnabled && HasSelectedItems;
		}

		/// <summary>
		///     Executes once the <see cref="DeleteItemsCommand" /> is invoked.
		/// </summary>
		protected virtual void DeleteItems()
		{
			//
			//  Ensure we can execute this command.
			//
			if (!CanDeleteItems())
				return;

			var items = new Collection<TEntity>();

			//
			//  Gather all the items from the view models in the collection.
			//
			foreach (var itemViewModel in SelectedItems)
				if (itemViewModel.HasItem)
					items.Add(itemViewModel.Item);

			//
			//  Publish the event with all the items to be deleted.
			//
			EventAggregator.GetEvent<DeleteItemsEvent<TEntity>>().Publish(new DeleteItemsEventArgs<TEntity>(items));
		}

		/// <summary>
		///     Executes once the item property is changed.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var itemViewModel = sender as CollectionItemViewModel<TEntity>;
			if (itemViewModel != null)
				if (String.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => itemViewModel.IsSelected)))
				{
					//
					//  Raise the items selected property changed event.
					//
					OnPropertyChanged(() => HasSelectedItems);
					OnPropertyChanged(() => HasSingleSelectedItem);

					//
					//  Update our commands.
					//
					deleteItemsCommand.RaiseCanExecuteChanged();
					copyItemCommand.RaiseCanExecuteChanged();
					showItemCommand.RaiseCanExecuteChanged();
				}
		}

		protected override void OnEditEnabledChanged()
		{
			//
			//  Invoke base's version.
			//
			base.OnEditEnabledChanged();

			//
			//  Update our commands.
			//
			addItemCommand.RaiseCanExecuteChanged();
			// The show command is left out because showing depends only on selection, not on
			// editing.
			copyItemCommand.RaiseCanExecuteChanged();
			deleteItemsCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		///     Orders the given items collection to pre-order ready for insertion
		///     back into the collection.
		/// </summary>
		/// <param name="items">The collection of items.</param>
		/// <returns>The same items, just preordered if it could be done.</returns>
		protected virtual IEnumerable<TEntity> PreOrderItems(IEnumerable<TEntity> items)
		{
			//
			//  If the entity is named, then pre-order entities by name.
			//
			if (typeof(TEntity).GetInterfaces().Contains(typeof(IHasName)))
				return items.OrderBy(item => item as IHasName, new HasNameComparer());

			return items;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		///     Executes once the <see cref="ItemDeletedEvent{TEntity}" />
		///     is published.
		/// </summary>
		/// <param name="item">The item that got deleted.</param>
		private void OnItemDeleted(TEntity item)
		{
			RemoveItem(item);
		}

		/// <summary>
		///     Executes once the <see cref="ItemAddedEvent{TEntity}" />
		///     is published.
		/// </summary>
		/// <param name="item">The item that got added.</param>
		private void OnItemAdded(TEntity item)
		{
			AddItem(item);
		}

		/// <summary>
		///     Occurs when the collection of items is changed.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The event arguments.</param>
		private void OnFilteredItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					//
					//  Track the properties of the new items.
					//
					foreach (CollectionItemViewModel<TEntity> itemViewModel in e.NewItems)
						itemViewModel.PropertyChanged += itemChangedHandler;

					break;

				case NotifyCollectionChangedAction.Remove:
					//
					//  Do not track the properties of the old items.
					//
					foreach (CollectionItemViewModel<TEntity> itemViewModel in e.OldItems)
						itemViewModel.PropertyChanged -= itemChangedHandler;

					break;

				case NotifyCollectionChangedAction.Reset:
					//
					//  Do not track any of the properties of the collection items.
					//
					foreach (var itemViewModel in allItems)
						itemViewModel.PropertyChanged -= itemChangedHandler;
					break;

				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
					break;
			}

		}

		/// <summary>
		///     Called when an item is added to filter the collection. This items
		///     are then checked to see if the <see cref="ItemFilter" /> is to
		///     be applied, and if so it is applied. Only passing items will
		///     make it into the <see cref="Items" /> collection.
		/// </summary>
		/// <param name="item">The collection item view model to apply the filter to at the time.</param>
		private bool TryAddItemToFilteredItems(CollectionItemViewModel<TEntity> item)
		{
			var canAdd = false;

			// Needs ItemFilter to be non-null; both callers check it before calling.
			canAdd = ItemFilter(item.Item);

			if (canAdd)
				filteredItems.Add(item);

			return canAdd;
		}

		#endregion

		#endregion
	}
}
