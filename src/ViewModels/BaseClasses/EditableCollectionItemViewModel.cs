/*
 * Extends the list item view model with modified and error tracking for editing. Validation
 * messages come from a DataErrorInfoBehavior, whose ErrorChanged event refreshes Error and
 * HasError. Whenever HasError is set and an error is present, IsModified is also forced to true.
 * Loading, replacing, reloading, clearing or deleting the entity resets IsModified to false and
 * then recomputes HasError from Error. Property changes on the entity raise IsModified when the
 * repository reports pending changes.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
  using System.ComponentModel;
  using System.Linq.Expressions;

  using Microsoft.Practices.Prism.Mvvm;
  using Microsoft.Practices.Prism.PubSubEvents;

  using Infrastructure.Interfaces;
  using Infrastructure.Behaviors;
  using Interfaces;

  public abstract class EditableCollectionItemViewModel<TEntity> : CollectionItemViewModel<TEntity>, IEditableViewModel where TEntity : class, ISheetMetalData
  {
    private bool isModified;
    private bool hasError = false;

    private System.EventHandler<DataErrorsChangedEventArgs> dataErrorChangedHandler = null;


    public EditableCollectionItemViewModel()
    {
      DataErrorInfoBehavior = new DataErrorInfoBehavior();

      dataErrorChangedHandler = dataErrorInfoBehavior_ErrorChanged;

      DataErrorInfoBehavior.ErrorChanged += dataErrorChangedHandler;
    }


    #region Properties

    public virtual bool IsModified
    {
      get
      {
        return isModified;
      }
      protected set
      {
        SetProperty<bool>(ref isModified, value);
      }
    }

    public virtual bool HasError
    {
      get
      {
        return hasError;
      }
      // The IsModified update runs on every assignment, even when SetProperty finds the value
      // unchanged, so setting HasError to true always marks the item modified.
      private set
      {
        SetProperty<bool>(ref hasError, value);

        // Assume if has errors then has been modified.
        IsModified = IsModified || hasError;
      }
    }

    public virtual string Error
    {
      get
      {
        return DataErrorInfoBehavior.Error;
      }
    }

    public virtual string this[string propertyName]
    {
      get
      {
        return DataErrorInfoBehavior[propertyName];
      }
    }

    protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }

    #endregion


    public virtual void SetNewItem(TEntity item)
    {
      base.SetItem(item);

      IsModified = false;

      HasError = !string.IsNullOrEmpty(Error);
    }

    public override void SetItem(TEntity item)
    {
      base.SetItem(item);

      // Order matters here: IsModified is cleared before HasError is assigned, so an entity that
      // loads with a non-empty Error still ends up modified. For example, an item that fails
      // validation shows as modified right after SetItem.
      IsModified = false;

      HasError = !string.IsNullOrEmpty(Error);
    }

    public override void Refresh()
    {
      base.Refresh();

      IsModified = false;

      HasError = !string.IsNullOrEmpty(Error);
    }

    public override void Clear()
    {
      base.Clear();

      IsModified = false;

      HasError = !string.IsNullOrEmpty(Error);
    }

    protected override void SetPropertiesFromItem()
    {
      base.SetPropertiesFromItem();

      HasError = !string.IsNullOrEmpty(Error);
    }

    /// <summary>
    /// This override is empty, so per-property changes on the entity do nothing beyond the
    /// repository check below unless a derived class overrides it again.
    /// </summary>
    protected override void OnItemPropertyChanged(string itemPropertyName)
    {
    }

    protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      base.OnItemPropertyChanged(sender, args);

      // Assume if has changes that have been modified.
      IsModified |= Repository.HasChanges<TEntity>(Item);
    }

    protected override void OnItemDeleted(TEntity item)
    {
      base.OnItemDeleted(item);

      IsModified = false;

      HasError = !string.IsNullOrEmpty(Error);
    }

    private void dataErrorInfoBehavior_ErrorChanged(object sender, DataErrorsChangedEventArgs args)
    {
      OnPropertyChanged<string>(() => Error);

      HasError = DataErrorInfoBehavior.HasError;

      // Assume if has errors then has been modified.
      IsModified = IsModified || hasError;
    }
  }
}
