/*
 * Presents a sheet item to the view as its name, material, thickness as display text and as a
 * number, and its coating, foil type and scratch-free attributes. Name and Material are read
 * straight from the item. The change handler caches the thickness as display text whenever the
 * item's Thickness is reported. The three attribute properties are looked up through Repository on
 * every read, and the change handler raises no notification for them. OnSetPropertiesFromItem
 * sends Name, Thickness and Material through the handler so the cache and bindings are filled once
 * an item is attached.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  using System;
  using System.Linq.Expressions;

  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
  using Constants = Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
  using Microsoft.Practices.Prism.Mvvm;

  public class SheetViewModel : CollectionItemViewModel<ISheet> {

    /// <summary>
    /// Holds the thickness already converted from system length to display text; it stays empty
    /// until a Thickness change is handled.
    /// </summary>
    private String thickness = String.Empty;

    public SheetViewModel() { }

    #region -- properties --

    public virtual AlphaNumericString Name {
      get {
        if (HasItem == false)
          return new AlphaNumericString(String.Empty);

        return new AlphaNumericString(Item.Name);
      }
    }


    public IMaterial Material {
      get {
        if (HasItem == false)
          return null;

        return Item.Material;
      }
    }
    public AlphaNumericString Thickness {
      get {
        if (HasItem == false)
          return new AlphaNumericString(String.Empty);

        return new AlphaNumericString(thickness);
      }
    }

    /// <summary>
    /// Parses the cached display text back into the system length unit. The success flag of
    /// TryParse is ignored, so the number returned is whatever it writes to result. With no item
    /// attached the text parsed is empty.
    /// </summary>
    public Double ThicknessInSystemUnit {
      get {
        var result = 0.0;

        PhysicalValue.TryParse(thickness, PhysicalUnit.SystemLengthUnit, out result);

        return result;
      }
    }

    /// <summary>
    /// Falls back to CoatingNone when the attribute definition is missing or its value for Item is
    /// not a Coating, and CoatingNone is shown as an empty string. Any other value is turned into
    /// its name by the repository's bitmask lookup.
    /// </summary>
    public AlphaNumericString Coating {
      get {
        var value = Constants.Coating.CoatingNone;
        var attributeDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating);

        if (attributeDefinition != null && attributeDefinition.GetValue(Item) is Constants.Coating) {
          value = (Constants.Coating)attributeDefinition.GetValue(Item);
        }

        if (value == Constants.Coating.CoatingNone) {
          return new AlphaNumericString(String.Empty);
        }

        return new AlphaNumericString(Repository.GetNameForBitmaskValue(value));
      }
    }

    /// <summary>
    /// Follows the same lookup as Coating, with FoilTypeNone as both the fallback and the value
    /// shown as an empty string.
    /// </summary>
    public AlphaNumericString FoilType {
      get {
        var value = Constants.FoilType.FoilTypeNone;
        var attributeDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetFoilType);

        if (attributeDefinition != null && attributeDefinition.GetValue(Item) is Constants.FoilType) {
          value = (Constants.FoilType)attributeDefinition.GetValue(Item);
        }

        if (value == Constants.FoilType.FoilTypeNone) {
          return new AlphaNumericString(String.Empty);
        }

        return new AlphaNumericString(Repository.GetNameForBitmaskValue(value));
      }
    }

    /// <summary>
    /// Returns false unless the attribute definition exists and yields a Boolean for Item.
    /// </summary>
    public bool ScratchFree {
      get {
        var value = false;
        var attributeDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetScratchFree);

        if (attributeDefinition != null && attributeDefinition.GetValue(Item) is Boolean) {
          value = (Boolean)attributeDefinition.GetValue(Item);
        }

        return value;
      }
    }

    #endregion -- properties --

    #region -- methodes --

    protected override void OnSetPropertiesFromItem() {

      if (HasItem == true) {
        OnItemPropertyChanged(() => Item.Name);
        OnItemPropertyChanged(() => Item.Thickness);
        OnItemPropertyChanged(() => Item.Material);
      }
    }

    /// <summary>
    /// Thickness is converted and stored before notifying, because the Thickness getter reads the
    /// stored text rather than Item. Its branch returns early, which skips the Material test.
    /// </summary>
    protected override void OnItemPropertyChanged(String itemPropertyName) {
      var nameProperty = PropertySupport.ExtractPropertyName(() => Item.Name);
      if (itemPropertyName.Equals(nameProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
      }


      var thicknessProperty = PropertySupport.ExtractPropertyName(() => Item.Thickness);
      if (itemPropertyName.Equals(thicknessProperty, StringComparison.Ordinal)) {
        thickness = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.Thickness);
        OnPropertyChanged(() => Thickness);
        return;
      }

      var materialProperty = PropertySupport.ExtractPropertyName(() => Item.Material);

      if (itemPropertyName.Equals(materialProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Material);
      }
    }

    #endregion -- methodes --
  }
}
