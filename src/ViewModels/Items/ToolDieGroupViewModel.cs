/*
 * Presents a tool die group as a collection row whose only exposed value is its name. Setting an
 * item, or a change to the item's Name, raises a Name change notification so bindings read it
 * again; changes to other item properties are ignored.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  public class ToolDieGroupViewModel : CollectionItemViewModel<IToolDieGroup> {
    public ToolDieGroupViewModel() {
    }

    public virtual AlphaNumericString Name {
      // Builds a new AlphaNumericString on every read, and an empty one when no item is set.
      get { return HasItem ? new AlphaNumericString(Item.Name) : new AlphaNumericString(string.Empty); }
    }

    protected override void OnSetPropertiesFromItem() {
      if(HasItem) {
        OnItemPropertyChanged(() => Item.Name);
      }
    }

    protected override void OnItemPropertyChanged(string itemPropertyName) {
      string propertyName = PropertySupport.ExtractPropertyName(() => Item.Name);
      // Ordinal comparison against the name taken from the expression, so only an exact match
      // triggers the notification.
      if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
      }
    }
  }
}
