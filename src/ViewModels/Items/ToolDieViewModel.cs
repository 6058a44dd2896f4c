/*
 * Presents a tool die item to the view as its name and its die group. Both are read live from the
 * item and are empty or null while no item is attached. OnSetPropertiesFromItem sends Name and
 * ToolDieGroup through the change handler, which raises notification for the first matching view
 * property and then stops.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  using System;
  using System.Linq.Expressions;

  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

  using Microsoft.Practices.Prism.Mvvm;

  public class ToolDieViewModel : CollectionItemViewModel<IToolDie> {

    public ToolDieViewModel() { }

    #region -- properties --

    public virtual AlphaNumericString Name {
      get {
        if (HasItem == false)
          return new AlphaNumericString(String.Empty);

        return new AlphaNumericString(Item.Name);
      }
    }

    public IToolDieGroup ToolDieGroup {
      get {
        if (HasItem == false)
          return null;

        return Item.ToolDieGroup;
      }
    }

    /// <summary>
    /// A plain settable behaviour object; nothing in this class assigns or reads it.
    /// </summary>
    public IIsCheckedBehavior CollectionAssignment { get; set; }

    #endregion -- properties -- 

    #region -- methodes --

    protected override void OnSetPropertiesFromItem() {

      if (HasItem == true) {
        OnItemPropertyChanged(() => Item.Name);
        OnItemPropertyChanged(() => Item.ToolDieGroup);
      }
    }

    /// <summary>
    /// Returning after the Name branch skips only the ToolDieGroup test, which a single property
    /// name could not match anyway.
    /// </summary>
    protected override void OnItemPropertyChanged(String itemPropertyName) {
      var nameProperty = PropertySupport.ExtractPropertyName(() => Item.Name);
      if (itemPropertyName.Equals(nameProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
        return;
      }

      var toolDieGroupProperty = PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup);
      if (itemPropertyName.Equals(toolDieGroupProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => ToolDieGroup);
      }
    }
    #endregion -- methodes -- 
  }
}
