/*
 * Presents one tool piston as a collection row with its name, its owning piston group and a
 * checked-state behavior that callers attach. Assigning an item, or a change to its Name or
 * ToolPistonGroup, raises the matching notification so bindings re-read the wrapped values.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  public class ToolPistonViewModel : CollectionItemViewModel<IToolPiston> {
    public ToolPistonViewModel() {
    }

    public virtual AlphaNumericString Name {
      // Returns an empty AlphaNumericString when no item is set, and a new instance on each read.
      get { return HasItem ? new AlphaNumericString(Item.Name) : new AlphaNumericString(string.Empty); }
    }

    public IToolPistonGroup ToolPistonGroup {
      // Returns null while no item is set.
      get { return HasItem ? Item.ToolPistonGroup : null; }
    }

    public IIsCheckedBehavior CollectionAssignment {
      // Set by outside code; nothing in this class reads it or raises a change for it.
      get; set;
    }

    protected override void OnSetPropertiesFromItem() {
      if(HasItem) {
        OnItemPropertyChanged(() => Item.Name);
        OnItemPropertyChanged(() => Item.ToolPistonGroup);
      }
    }

    /// <summary>
    /// The two blocks check independently, so each item property name triggers at most its own
    /// notification, and an unmatched name triggers none.
    /// </summary>
    protected override void OnItemPropertyChanged(string itemPropertyName) {
      {
        var propertyName = PropertySupport.ExtractPropertyName(() => Item.Name);
        if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
          OnPropertyChanged(() => Name);
        }
      }
      {
        var propertyName = PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup);
        if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
          OnPropertyChanged(() => ToolPistonGroup);
        }
      }
    }
  }
}
