/*
 * Holds one entity of the sheet metal data model for binding and keeps the view in step with it.
 * SetItem moves the PropertyChanged subscription from the old entity to the new one, raises change
 * notices for Item and HasItem, and then lets the derived class copy values through
 * OnSetPropertiesFromItem. The delete and copy commands publish events that carry the entity
 * instead of acting on it. A subscribed ItemDeletedEvent drops the entity when a matching one is
 * reported deleted, and Clear releases the entity and every event subscription taken by this class
 * and its base.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
  using System.ComponentModel;
  using System.Linq.Expressions;
  using System.Windows.Input;
  using Microsoft.Practices.Prism.Commands;
  using Microsoft.Practices.Prism.Mvvm;
  using Microsoft.Practices.Prism.PubSubEvents;

  using Infrastructure.Events;
  using Infrastructure.Interfaces;
  using Infrastructure.MockUps;
  using Interfaces;

  public abstract class ItemViewModel<TEntity> : ViewModelBase, IItemViewModel where TEntity : class, ISheetMetalData
  {
    private readonly DelegateCommand deleteCommand;
    private readonly DelegateCommand copyCommand;

    private ItemDeletedEvent<TEntity> itemDeletedEvent = null;
    private SubscriptionToken itemDeletedSubscriptionToken = null;


    public ItemViewModel()
    {
      // In design mode the deletion subscription is skipped, which leaves itemDeletedEvent null,
      // so Clear has nothing to unsubscribe.
      if (!DesignMode.IsInDesignMode)
      {
        itemDeletedEvent = EventAggregator.GetEvent<ItemDeletedEvent<TEntity>>();
        itemDeletedSubscriptionToken = itemDeletedEvent.Subscribe(OnItemDeleted);
      }

      deleteCommand = new DelegateCommand(DeleteItem, CanDeleteItem);
      copyCommand = new DelegateCommand(CopyItem, CanCopyItem);
    }


    #region Properties

    public ICommand DeleteCommand
    {
      get
      {
        return deleteCommand;
      }
    }

    public ICommand CopyCommand
    {
      get
      {
        return copyCommand;
      }
    }

    public virtual bool HasItem
    {
      get
      {
        return !(Item == null);
      }
    }

    protected internal TEntity Item { get; private set; }

    #endregion

    #region Command Methods

    protected virtual bool CanDeleteItem()
    {
      return IsEditingEnabled && HasItem;
    }

    protected virtual void DeleteItem()
    {
      if (CanDeleteItem() && HasItem)
      {
        EventAggregator.GetEvent<DeleteItemsEvent<TEntity>>().Publish(new DeleteItemsEventArgs<TEntity>(Item));
      }
    }

    protected virtual bool CanCopyItem()
    {
      return IsEditingEnabled && HasItem;
    }

    protected virtual void CopyItem()
    {
      if (CanCopyItem())
      {
        EventAggregator.GetEvent<CopyItemEvent<TEntity>>().Publish(Item);
      }
    }

    #endregion

    public bool IsItem(ISheetMetalData item)
    {
      if (HasItem)
      {
        // Matching uses the entity's Equals, so whatever equality the entity type defines decides
        // whether a deleted or looked-up item is this one.
        return Item.Equals(item);
      }

      return false;
    }

    public virtual void SetItem(TEntity item)
    {
      // The handler is detached from the old entity before it is replaced, so events from an
      // entity that is no longer shown do not reach this view model. Passing null simply releases
      // the current entity.
      if (HasItem)
      {
        Item.PropertyChanged -= OnItemPropertyChanged;
      }

      Item = item;

      if (HasItem)
      {
        Item.PropertyChanged += OnItemPropertyChanged;
      }

      OnPropertyChanged<TEntity>(() => Item);
      OnPropertyChanged<bool>(() => HasItem);

      if (HasItem)
      {
        SetPropertiesFromItem();
      }
    }

    public virtual void Refresh()
    {
      if (HasItem)
      {
        // The entity is reloaded from the repository and passed through SetItem, which is virtual,
        // so derived overrides such as the modified reset also run.
        SetItem(Repository.LoadEntity<TEntity>(Item));
      }
    }

    public override void Clear()
    {
      base.Clear();

      if (HasItem)
      {
        // Unbind item property changed.
        Item.PropertyChanged -= OnItemPropertyChanged;

        // Remove item.
        Item = default(TEntity);

        // Notify bindings of item changed.
        OnPropertyChanged<TEntity>(() => Item);
        OnPropertyChanged<bool>(() => HasItem);
      }

      if (itemDeletedEvent != null)
      {
        itemDeletedEvent.Unsubscribe(itemDeletedSubscriptionToken);

        itemDeletedEvent = null;
      }
    }

    protected override void OnUnitsChanged()
    {
      base.OnUnitsChanged();

      if (HasItem)
      {
        // On a units change the displayed values are copied from the current entity again; the
        // entity itself is not reloaded.
        OnSetPropertiesFromItem();
      }
    }

    protected abstract void OnSetPropertiesFromItem();

    protected void OnItemPropertyChanged<T>(Expression<System.Func<T>> propertyExpression)
    {
      OnItemPropertyChanged(PropertySupport.ExtractPropertyName(propertyExpression));
    }

    protected abstract void OnItemPropertyChanged(string itemPropertyName);

    protected override void OnEditEnabledChanged()
    {
      base.OnEditEnabledChanged();
    }

    protected virtual void SetPropertiesFromItem()
    {
      OnSetPropertiesFromItem();
    }

    /// <summary>
    /// Changes to the item's Error property are ignored, so validation updates do not count as data
    /// edits in derived classes. An empty property name means that all properties changed, so all
    /// are read again.
    /// </summary>
    protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (string.IsNullOrEmpty(args.PropertyName))
      {
        OnSetPropertiesFromItem();
        return;
      }

      if (args.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => Item.Error), System.StringComparison.Ordinal))
      {
        return;
      }

      OnItemPropertyChanged(args.PropertyName);
    }

    protected virtual void OnItemDeleted(TEntity item)
    {
      // Deletion events for this entity type reach every subscribed view model, so only the one
      // whose entity matches releases it. The subscription itself stays active.
      if (IsItem(item))
      {
        // Unbind item property changed.
        Item.PropertyChanged -= OnItemPropertyChanged;

        // Remove item.
        Item = default(TEntity);

        // Notify bindings of item changed.
        OnPropertyChanged<TEntity>(() => Item);
        OnPropertyChanged<bool>(() => HasItem);
      }
    }
  }
}
