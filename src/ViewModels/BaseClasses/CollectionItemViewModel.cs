/*
 * Adds selection state and a show command to an item view model so that a list entry can ask for
 * its entity to be displayed. The command is enabled only while an entity is held. Running it
 * publishes the entity through a ShowItemEvent of the same entity type, and any subscriber can
 * handle that event.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
  using System.Windows.Input;

  using Microsoft.Practices.Prism.Commands;
  using Microsoft.Practices.Prism.Mvvm;

  using Infrastructure.Events;
  using Infrastructure.Interfaces;
  using Interfaces;

  public abstract class CollectionItemViewModel<TEntity> : ItemViewModel<TEntity>, ICollectionItemViewModel where TEntity : class, ISheetMetalData
  {
    private bool isSelected = false;

    private DelegateCommand showCommand = null;


    public CollectionItemViewModel()
    {
      // The command is built once for each instance, and SetItem requeries its enabled state
      // whenever the entity changes.
      showCommand = new DelegateCommand(ShowItem, CanShowItem);
    }


    #region Properties

    public ICommand ShowCommand
    {
      get
      {
        return showCommand;
      }
    }

    public bool IsSelected
    {
      get
      {
        return isSelected;
      }
      set
      {
        SetProperty<bool>(ref isSelected, value);
      }
    }

    #endregion


    /// <summary>
    /// Showing depends on the item, so the show command is requeried whenever it is set.
    /// </summary>
    public override void SetItem(TEntity item)
    {
      base.SetItem(item);
      showCommand.RaiseCanExecuteChanged();
    }


    #region Command Functions

    protected virtual bool CanShowItem()
    {
      return HasItem;
    }
    
    protected virtual void ShowItem()
    {
      if (HasItem)
      {
        EventAggregator.GetEvent<ShowItemEvent<TEntity>>().Publish(Item);
      }
    }

    #endregion
  }
}
