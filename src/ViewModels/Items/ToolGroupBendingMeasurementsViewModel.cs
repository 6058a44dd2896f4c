using System;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  /// <summary>
  /// Edits bending measurements as text. Only text that parses is written to the item, so the shown
  /// text can differ from the item's value while an error is shown.
  /// </summary>
  public class ToolGroupBendingMeasurementsViewModel : EditableCollectionItemViewModel<IToolGroupBendingMeasurements> {
    private string inclusiveAngle;
    private string productionRadius;
    private string shortening;

    /// <summary>
    /// The fields start empty rather than null because each setter calls Equals on the old value.
    /// </summary>
    public ToolGroupBendingMeasurementsViewModel() {
      this.inclusiveAngle = string.Empty;
      this.productionRadius = string.Empty;
      this.shortening = string.Empty;

      DataErrorInfoBehavior.Add(() => InclusiveAngle);
      DataErrorInfoBehavior.Add(() => ProductionRadius);
      DataErrorInfoBehavior.Add(() => Shortening);
    }

    public string InclusiveAngle {
      get { return inclusiveAngle; }
      set {
        // Ordinal comparison means that setting the same text again skips parsing, error updates
        // and notification.
        if(!inclusiveAngle.Equals(value, StringComparison.Ordinal)) {
          inclusiveAngle = value;

          var propertyName = PropertySupport.ExtractPropertyName(() => InclusiveAngle);
          double inclusiveAngleValue;
          // The text is read in the system angle unit. If it cannot be read, the item keeps its
          // previous angle.
          if(PhysicalValue.TryParse(inclusiveAngle, PhysicalUnit.SystemAngleUnit, out inclusiveAngleValue)) {
            //--- Set value only if it can be parsed
            if(HasItem) {
              Item.InclusiveAngle = inclusiveAngleValue;
              // After a write, the error shown is the item's own message for that property, so a
              // value that parses but is rejected still shows an error.
              DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.InclusiveAngle)]);
            }
          } else {
            //--- If it can't be parsed we will not try to set any kind of value, instead we will set an error
            DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60649, "Bitte geben Sie einen korrekten Winkelwert ein."));
          }

          // This is raised in both branches so the binding picks up the new error state even when
          // parsing failed.
          OnPropertyChanged(propertyName);
        }
      }
    }

    public string ProductionRadius {
      get { return productionRadius; }
      set {
        if(!productionRadius.Equals(value, StringComparison.Ordinal)) {
          productionRadius = value;

          var propertyName = PropertySupport.ExtractPropertyName(() => ProductionRadius);
          double productionRadiusValue;
          // The text is read in the system length unit. If it cannot be read, the item keeps its
          // previous radius.
          if(PhysicalValue.TryParse(productionRadius, PhysicalUnit.SystemLengthUnit, out productionRadiusValue)) {
            //--- Set value only if it can be parsed
            if(HasItem) {
              Item.ProductionRadius = productionRadiusValue;
              DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.ProductionRadius)]);
            }
          } else {
            //--- If it can't be parsed we will not try to set any kind of value, instead we will set an error
            DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60648, "Bitte geben Sie einen korrekten Längenwert ein."));
          }

          OnPropertyChanged(propertyName);
        }
      }
    }

    public string Shortening {
      get { return shortening; }
      set {
        if(!shortening.Equals(value, StringComparison.Ordinal)) {
          shortening = value;

          var propertyName = PropertySupport.ExtractPropertyName(() => Shortening);
          double shorteningValue;
          // The text is read in the system length unit. If it cannot be read, the item keeps its
          // previous shortening.
          if(PhysicalValue.TryParse(shortening, PhysicalUnit.SystemLengthUnit, out shorteningValue)) {
            //--- Set value only if it can be parsed
            if(HasItem) {
              Item.Shortening = shorteningValue;
              DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.Shortening)]);
            }
          } else {
            //--- If it can't be parsed we will not try to set any kind of value, instead we will set an error
            DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60648, "Bitte geben Sie einen korrekten Längenwert ein."));
          }

          OnPropertyChanged(propertyName);
        }
      }
    }

    /// <summary>
    /// Sorts by inclusive angle, then production radius; shortening is ignored. A null view model
    /// or one without an item sorts first, and two of them are equal. For example, angles 90 and 90
    /// with radii 1 and 2 give -1.
    /// </summary>
    public static int Compare(ItemViewModel<IToolGroupBendingMeasurements> x, ItemViewModel<IToolGroupBendingMeasurements> y) {
      //--- Check if x is null
      if(ReferenceEquals(x, null) || !x.HasItem) {
        //--- x is null. If y is also null ToolViewModels are equal
        if(ReferenceEquals(y, null) || !y.HasItem) {
          return 0;
        }

        //--- x is null, y is not null, x is lower
        return -1;
      }

      //--- Check if y is null
      if(ReferenceEquals(y, null) || !y.HasItem) {
        //--- x is not null, y is null, y is lower
        return 1;
      }

      //--- compare inclusive angle
      if(x.Item.InclusiveAngle > y.Item.InclusiveAngle) {
        return 1;
      }
      if(x.Item.InclusiveAngle < y.Item.InclusiveAngle) {
        return -1;
      }

      //--- compare production radius
      if(x.Item.ProductionRadius > y.Item.ProductionRadius) {
        return 1;
      }
      if(x.Item.ProductionRadius < y.Item.ProductionRadius) {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Treats all three item values as changed so every text field and error is loaded from the
    /// item.
    /// </summary>
    protected override void OnSetPropertiesFromItem() {
      if(Item != null) {
        OnItemPropertyChanged(() => Item.InclusiveAngle);
        OnItemPropertyChanged(() => Item.ProductionRadius);
        OnItemPropertyChanged(() => Item.Shortening);
      }
    }

    /// <summary>
    /// Each block handles one item property. Names that match none of them are ignored.
    /// </summary>
    protected override void OnItemPropertyChanged(string itemPropertyName) {
      {
        var propertyName = PropertySupport.ExtractPropertyName(() => Item.InclusiveAngle);
        if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
          // The fields are written directly, so the display text is not parsed back into the item.
          inclusiveAngle = PhysicalValue.ConvertFromSystemAngleToDisplayValue(Item.InclusiveAngle);
          DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => InclusiveAngle), Item[propertyName]);
          OnPropertyChanged(() => InclusiveAngle);
        }
      }

      {
        var propertyName = PropertySupport.ExtractPropertyName(() => Item.ProductionRadius);
        if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
          productionRadius = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.ProductionRadius);
          DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => ProductionRadius), Item[propertyName]);
          OnPropertyChanged(() => ProductionRadius);
        }
      }

      {
        var propertyName = PropertySupport.ExtractPropertyName(() => Item.Shortening);
        if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
          shortening = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.Shortening);
          DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Shortening), Item[propertyName]);
          OnPropertyChanged(() => Shortening);
        }
      }
    }
  }
}
