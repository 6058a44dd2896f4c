/*
 * Presents a tool piston group as a collection row that exposes only its name. When an item is
 * assigned, or its Name property reports a change, a Name notification is raised so bound views
 * refresh; changes to other item properties produce no notification here.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  public class ToolPistonGroupViewModel : CollectionItemViewModel<IToolPistonGroup> {
    public ToolPistonGroupViewModel() {
    }

    public virtual AlphaNumericString Name {
      // With no item, this yields an empty AlphaNumericString instead of null, and a fresh
      // instance on every read.
      get { return HasItem ? new AlphaNumericString(Item.Name) : new AlphaNumericString(string.Empty); }
    }

    protected override void OnSetPropertiesFromItem() {
      if(HasItem) {
        OnItemPropertyChanged(() => Item.Name);
      }
    }

    protected override void OnItemPropertyChanged(string itemPropertyName) {
      string propertyName = PropertySupport.ExtractPropertyName(() => Item.Name);
      if(itemPropertyName.Equals(propertyName, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
      }
    }
  }
}
