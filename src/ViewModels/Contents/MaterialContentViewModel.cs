/*
 * Edits one material: the constructor wraps the material's name, default flag and CAD material
 * names in property view models and builds a list of the sheets that use this material.
 * OnSetPropertiesFromItem binds each property view model to Item, then refreshes the sheet list
 * and the add-sheet command. Clear and Refresh pass down to the base class and to every child view
 * model. New or copied materials are added to Repository before they are handed to the base
 * SetNewItem. The add-sheet command publishes an AddItemEvent for the current material.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents {
  public class MaterialContentViewModel : ItemContentViewModel<IMaterial> {
    /// <summary>
    /// Built once in the constructor and kept for the object's lifetime; UsedBySheets exposes it
    /// only while an item is set.
    /// </summary>
    private readonly SheetsCollectionViewModel usedBySheets;
    private DelegateCommand addSheetCommand;
    public MaterialContentViewModel() {
      NameViewModel = new NamePropertyViewModel {
        AllowedStringCharacteristics = StringCharacteristics.ValidName,
        AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
      };
      IsDefaultMaterialViewModel = new BoolPropertyViewModel();
      CadMaterialsViewModel = new SplitJoinStringPropertyViewModel {
        AllowedStringCharacteristics =
          StringCharacteristics.NoWhitespacesOnly | StringCharacteristics.NoControlCharacters,
        AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces
      };

      // The source lambda asks Repository for all sheets whenever the list refreshes, and the
      // filter keeps only sheets whose Material is the current Item; with no item, HasItem is
      // false, so every sheet is rejected.
      usedBySheets = new SheetsCollectionViewModel(() => Repository.GetSheets()) { ItemFilter = item => HasItem && Item == item.Material };

      // Only the name and CAD-names view models are registered, so only their validation errors
      // reach this view model's error info.
      DataErrorInfoBehavior.Add(NameViewModel, () => NameViewModel);
      DataErrorInfoBehavior.Add(CadMaterialsViewModel, () => CadMaterialsViewModel);

      // Enabled only while an item is set and editing is enabled, so RaiseCanExecuteChanged must
      // be called whenever either of these changes.
      addSheetCommand = new DelegateCommand(AddSheetAction, CanAddSheetAction);
    }

    public override string Title {
      get { return Localization.GetLocalizedMelradexMessage(60636, "Werkstoff"); }
    }

    public virtual NamePropertyViewModel NameViewModel {
      get; private set;
    }

    public virtual BoolPropertyViewModel IsDefaultMaterialViewModel {
      get; private set;
    }

    public virtual SplitJoinStringPropertyViewModel CadMaterialsViewModel {
      get; private set;
    }

    public ICommand AddSheetCommand {
      get { return addSheetCommand; }
    }

    public SheetsCollectionViewModel UsedBySheets {
      // Returns null rather than an empty list when no item is set.
      get { return HasItem ? usedBySheets : null; }
    }

    public override void Clear() {
      // The sheet list is cleared before base.Clear, and the command is re-evaluated after it, so
      // CanExecute reads the state that the base clear leaves behind.
      usedBySheets.Clear();

      base.Clear();
      addSheetCommand.RaiseCanExecuteChanged();
      NameViewModel.Clear();
      IsDefaultMaterialViewModel.Clear();
      CadMaterialsViewModel.Clear();
    }

    public override void Refresh() {
      base.Refresh();
      usedBySheets.Refresh();
      NameViewModel.Refresh();
      IsDefaultMaterialViewModel.Refresh();
      CadMaterialsViewModel.Refresh();
    }

    public void SetNewItem() {
      var newMaterial = Repository.CreateMaterial(Localization.GetLocalizedMelradexMessage(60637, "Neuer Werkstoff"));
      Repository.Add(newMaterial);
      // The material is already in Repository before it is shown, so it is also counted when the
      // repository's materials and sheets are read.
      SetNewItem(newMaterial);
    }

    public void SetNewItemCopy(IMaterial item) {
      var newItem = item.Copy();
      // With the fallback text, copying a material named "Steel" gives "Kopie von Steel".
      newItem.Name = string.Format(Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"), item.Name);
      Repository.Add(newItem);

      SetNewItem(newItem);
    }

    protected override void OnEditEnabledChanged() {
      base.OnEditEnabledChanged();

      addSheetCommand.RaiseCanExecuteChanged();
    }

    protected override void OnSetPropertiesFromItem() {
      if(HasItem) {
        // Hands the name view model the names of every material except the current one, which
        // IsItem filters out, before the name view model is bound to Item.
        NameViewModel.SetNames(Repository.GetMaterials().Where(material => !IsItem(material)).Select(material => material.Name));

        // Property names are taken from expressions, so a renamed interface property keeps these
        // bindings in step.
        NameViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.Name));
        IsDefaultMaterialViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.IsDefaultMaterial));
        CadMaterialsViewModel.SetProperty(Item, PropertySupport.ExtractPropertyName(() => Item.CadMaterialNames));

        // The sheet filter and the add-sheet command depend on Item, so both are refreshed after
        // the item changes.
        usedBySheets.Refresh();
        addSheetCommand.RaiseCanExecuteChanged();
      }
    }

    private bool CanAddSheetAction() {
      return HasItem && IsEditingEnabled;
    }

    private void AddSheetAction() {
      // Repeats the CanExecute check, so a direct call with no item, or with editing off,
      // publishes nothing.
      if(CanAddSheetAction()) {
        EventAggregator.GetEvent<AddItemEvent>().Publish(new AddSheetEventArgs(Item));
      }
    }
  }
}
