/*
 * Presents a bending tool group item, which links a sheet, a die group and a piston group, to the
 * view. Each property returns the linked object straight from the item, or null while no item is
 * attached, so nothing is cached here. OnSetPropertiesFromItem sends Sheet, ToolDieGroup and
 * ToolPistonGroup through the change handler, which raises notification for the matching view
 * property.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  using System;
  using System.Linq.Expressions;

  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

  using Microsoft.Practices.Prism.Mvvm;

  public class ToolGroupBendingViewModel : CollectionItemViewModel<IToolGroupBending> {

    public ToolGroupBendingViewModel() { }

    #region -- properties --

    /// <summary>
    /// Null while no item is attached, as are the other two references, so anything bound to them
    /// must accept null.
    /// </summary>
    public ISheet Sheet {
      get {
        if (HasItem == false)
          return null;

        return Item.Sheet;
      }
    }

    public IToolDieGroup ToolDieGroup {
      get {
        if (HasItem == false)
          return null;

        return Item.ToolDieGroup;
      }
    }

    public IToolPistonGroup ToolPistonGroup {
      get {
        if (HasItem == false)
          return null;

        return Item.ToolPistonGroup;
      }
    }

    #endregion -- properties -- 

    #region -- methodes --

    protected override void OnSetPropertiesFromItem() {

      if (HasItem == true) {
        OnItemPropertyChanged(() => Item.Sheet);
        OnItemPropertyChanged(() => Item.ToolDieGroup);
        OnItemPropertyChanged(() => Item.ToolPistonGroup);
      }
    }

    /// <summary>
    /// Property names are compared ordinally and each match returns at once. A name matching none
    /// of the three raises no notification.
    /// </summary>
    protected override void OnItemPropertyChanged(String itemPropertyName) {
      var sheetProperty = PropertySupport.ExtractPropertyName(() => Item.Sheet);
      if (itemPropertyName.Equals(sheetProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Sheet);
        return;
      }

      var toolDieGroupProperty = PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup);
      if (itemPropertyName.Equals(toolDieGroupProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => ToolDieGroup);
        return;
      }

      var toolPistonGroupProperty = PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup);
      if (itemPropertyName.Equals(toolPistonGroupProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => ToolPistonGroup);
      }
    }
    #endregion -- methodes -- 
  }
}
