/*
 * Presents a machine item to the view as a name, a bend-type text and a default flag, and keeps
 * them in step with the item. OnSetPropertiesFromItem sends the item's Name, MachineBendType and
 * IsDefaultMachine through the change handler. The handler matches the incoming property name
 * ordinally, refreshes the cached bend-type text or default flag where needed, and raises
 * notification for the matching view property.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items {
  using System;
  using System.Linq.Expressions;

  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

  using Microsoft.Practices.Prism.Mvvm;

  public class MachineViewModel : CollectionItemViewModel<IMachine> {

    private bool isDefaultMachine;
    /// <summary>
    /// Starts as the converted DownBending value, so MachineTypeName shows that text until a
    /// MachineBendType change is handled. This also holds with no item attached, because that
    /// getter does not check HasItem.
    /// </summary>
    private string machineBendTypeName = Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses.Convert.ConvertToString(Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants.MachineBendType.DownBending);

    public MachineViewModel() { }

    #region -- properties --

    public virtual AlphaNumericString Name {
      get {
        if (HasItem == false)
          return new AlphaNumericString(String.Empty);

        return new AlphaNumericString(Item.Name);
      }
    }

    public AlphaNumericString MachineTypeName {
      get {
        return new AlphaNumericString(this.machineBendTypeName);
      }
    }

    /// <summary>
    /// Reads the copy cached by the change handler rather than Item, and reports false whenever no
    /// item is attached.
    /// </summary>
    public bool IsDefaultMachine {
      get {
        if (HasItem == false)
          return false;

        return isDefaultMachine;
      }
    }
    #endregion -- properties --

    #region -- methodes --

    protected override void OnSetPropertiesFromItem() {

      if (HasItem == true) {
        OnItemPropertyChanged(() => Item.Name);
        OnItemPropertyChanged(() => Item.MachineBendType);
        OnItemPropertyChanged(() => Item.IsDefaultMachine);
      }
    }

    /// <summary>
    /// Every branch is tested without returning early, but the three names differ, so one incoming
    /// name matches at most one branch. Name gets only a notification because its getter reads Item
    /// directly.
    /// </summary>
    protected override void OnItemPropertyChanged(String itemPropertyName) {
      var nameProperty = PropertySupport.ExtractPropertyName(() => Item.Name);

      if (itemPropertyName.Equals(nameProperty, StringComparison.Ordinal)) {
        OnPropertyChanged(() => Name);
      }

      var machineBendTypeProperty = PropertySupport.ExtractPropertyName(() => Item.MachineBendType);
      if (itemPropertyName.Equals(machineBendTypeProperty, StringComparison.Ordinal)) {
        machineBendTypeName = Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses.Convert.ConvertToString(Item.MachineBendType);
        OnPropertyChanged(() => MachineTypeName);
      }

      var isDefaultMachineProperty = PropertySupport.ExtractPropertyName(() => Item.IsDefaultMachine);
      if (itemPropertyName.Equals(isDefaultMachineProperty, StringComparison.Ordinal)) {
        isDefaultMachine = Item.IsDefaultMachine;
        OnPropertyChanged(() => IsDefaultMachine);
      }
    }
    #endregion -- methodes --
  }
}
