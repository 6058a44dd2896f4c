/*
 * Presents a material item to the view as its name and a default flag. OnSetPropertiesFromItem
 * sends the item's Name and IsDefaultMaterial through the change handler. The handler matches the
 * property name ordinally and raises notification for the matching view property, first copying
 * IsDefaultMaterial into a cached field.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  using System;
  using System.Linq.Expressions;

  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

  using Microsoft.Practices.Prism.Mvvm;

  public class MaterialViewModel : CollectionItemViewModel<IMaterial> {

    private bool isDefaultMaterial;

    public MaterialViewModel() { }

    #region -- properties --

    public virtual AlphaNumericString Name {
      get {
        if (HasItem == false)
          return new AlphaNumericString(String.Empty);

        return new AlphaNumericString(Item.Name);
      }
    }

    /// <summary>
    /// Returns the value cached by the last handled IsDefaultMaterial change, and false while no
    /// item is attached.
    /// </summary>
    public bool IsDefaultMaterial {
      get {
        if (HasItem == false)
          return false;

        return isDefaultMaterial;
      }
    }
    #endregion -- properties --

    #region -- methodes --

    protected override void OnSetPropertiesFromItem() {

      if (HasItem == true) {
        OnItemPropertyChanged(() => Item.Name);
        OnItemPropertyChanged(() => Item.IsDefaultMaterial);
      }
    }

    /// <summary>
    /// Name needs no cached copy because its getter reads Item directly; only the default flag is
    /// stored before the notification is raised.
    /// </summary>
    protected override void OnItemPropertyChanged(String itemPropertyName) {
      var nameProperty = PropertySupport.ExtractPropertyName(() => Item.Name);

      if (itemPropertyName.Equals(nameProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
      }

      var isDefaultMaterialProperty = PropertySupport.ExtractPropertyName(() => Item.IsDefaultMaterial);
      if (itemPropertyName.Equals(isDefaultMaterialProperty, StringComparison.Ordinal)) {
        isDefaultMaterial = Item.IsDefaultMaterial;
        OnPropertyChanged(() => IsDefaultMaterial);
      }
    }
    #endregion -- methodes --
  }
}
