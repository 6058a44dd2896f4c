namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Input;
  using Microsoft.Practices.Prism.Commands;
  using Microsoft.Practices.Prism.Mvvm;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
  using Melradex.Software.Shared.Cad.Common.Comparer;

  /// <summary>
  /// Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents.MachineBendingContentViewModel View Model Klasse für die machinenbezogene Messwerten Stammdaten.
  /// </summary>
  public class MachineBendingContentViewModel : ItemContentViewModel<IMachineBending>, INeedsFlushToRepository
  {
    #region Fields

    /// <summary>
    /// Beinhaltet den PropertyChanged Handler für die Eigenschaften des Blechs oder der Maschine.
    /// </summary>
    private readonly PropertyChangedEventHandler selectionPropertyChangedHandler;

    /// <summary>
    /// Beinhaltet den PropertyChanged Handler für die IsChanged Eigenschaft der Fertigungsradien.
    /// </summary>
    private readonly PropertyChangedEventHandler productionRadiiChangedHandler;

    /// <summary>
    /// Beinhaltet den PropertyChanged Handler für die IsChanged Eigenschaft der Verkürzungstabelle.
    /// </summary>
    private readonly PropertyChangedEventHandler shorteningTableIsChangedHandler;

    /// <summary>
    /// Beinhaltet den PropertyChanged Handler für die IsChanged Eigenschaft der Z-Verkürzungstabelle.
    /// </summary>
    private readonly PropertyChangedEventHandler zshorteningTableIsChangedHandler;    

    /// <summary>
    /// Beinhaltet den Command zum anzeigen des zugeordneten Blechs.
    /// </summary>
    private readonly DelegateCommand showSheetCommand;

    /// <summary>
    /// Beinhaltet den Command zum anzeigen der zugeordneten Maschine.
    /// </summary>
    private readonly DelegateCommand showMachineCommand;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="MachineBendingContentViewModel"/> Klasse.
    /// </summary>
    public MachineBendingContentViewModel()
    {
      this.SheetViewModel = new SheetSelectionPropertyViewModel();
      this.MachineViewModel = new SelectionPropertyViewModel();
      this.ShorteningTable = new MachineBendingShorteningTableViewModel();
      this.ProductionRadii = new ProductionRadiiCollectionViewModel();
      this.ZShortenings = new ZShorteningsCollectionViewModel();

      this.DataErrorInfoBehavior.Add(this.SheetViewModel, () => this.SheetViewModel);
      this.DataErrorInfoBehavior.Add(this.MachineViewModel, () => this.MachineViewModel);
      this.DataErrorInfoBehavior.Add(this.ShorteningTable, () => this.ShorteningTable);
      this.DataErrorInfoBehavior.Add(this.ProductionRadii, () => this.ProductionRadii);
      this.DataErrorInfoBehavior.Add(this.ZShortenings, () => this.ZShortenings);
      this.DataErrorInfoBehavior.Add(() => this.HasError);

      this.shorteningTableIsChangedHandler = new PropertyChangedEventHandler(this.ShorteningTableChanged);
      this.productionRadiiChangedHandler = new PropertyChangedEventHandler(this.ProductionRadiiChanged);
      this.zshorteningTableIsChangedHandler = new PropertyChangedEventHandler(this.ZShorteningsChanged);

      this.ShorteningTable.PropertyChanged += this.shorteningTableIsChangedHandler;
      this.ProductionRadii.PropertyChanged += this.productionRadiiChangedHandler;
      this.ZShortenings.PropertyChanged += zshorteningTableIsChangedHandler;

      this.showSheetCommand = new DelegateCommand(this.ShowSheetAction, this.CanShowSheetAction);
      this.showMachineCommand = new DelegateCommand(this.ShowMachineAction, this.CanShowMachineAction);

      this.selectionPropertyChangedHandler = new PropertyChangedEventHandler(this.OnCheckSelectionPropertyViewModels);

      this.MachineViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
      this.SheetViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
    }
    #endregion Constructors   

    #region Properties

    /// <summary>
    /// Holt den Titel der Ansicht.
    /// </summary>
    public override string Title
    {
      get
      {
        return Localization.GetLocalizedMelradexMessage(60614, "Maschinenbezogene Messwerte");
      }
    }

    /// <summary>
    /// Holt das View Model für das Blatt.
    /// </summary>
    public SheetSelectionPropertyViewModel SheetViewModel { get; private set; }

    /// <summary>
    /// Holt das View Model für die Maschine.
    /// </summary>
    public SelectionPropertyViewModel MachineViewModel { get; private set; }

    /// <summary>
    /// Holt das View Model für Verkürzungswerte.
    /// </summary>
    public MachineBendingShorteningTableViewModel ShorteningTable { get; private set; }

    /// <summary>
    /// Holt das View Model für Fertigungsradien.
    /// </summary>
    public ProductionRadiiCollectionViewModel ProductionRadii { get; private set; }

    /// <summary>
    /// Holt das View Model für Z-Verkürzungen.
    /// </summary>
    public ZShorteningsCollectionViewModel ZShortenings { get; private set; }   

    /// <summary>
    /// Holt das Command zum Anzeigen des zugeordneten Blechs.
    /// </summary>
    public ICommand ShowSheetCommand
    {
      get
      {
        return this.showSheetCommand;
      }
    }

    /// <summary>
    /// Holt das Command zum Anzeigen der zugeordneten Maschine.
    /// </summary>
    public ICommand ShowMachineCommand
    {
      get
      {
        return this.showMachineCommand;
      }
    }
    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Setzt die <see cref="IMachineBending"/> Entität für eine bestehende Datenbearbeitung.
    /// </summary>
    /// <param name="item">Gibt die zu bearbeitende <see cref="IMachineBending"/> Entität an.</param>
    public override void SetItem(IMachineBending item)
    {
      base.SetItem(item);
      // An existing entity turns IsNew off, while the new and copy paths turn it on; only the
      // shortening table receives this flag.
      this.ShorteningTable.IsNew = false;
    }

    /// <summary>
    /// Setzt den View Model in einen initialen bzw. bereinigten Zustand zurück.
    /// </summary>
    public override void Clear()
    {
      base.Clear();

      // Clear detaches the selection and child-table handlers, and nothing shown attaches them
      // again, so after Clear the parent no longer reacts to sheet or machine changes or to child
      // modifications.
      this.MachineViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
      this.SheetViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;

      if (this.ProductionRadii != null)
      {
        this.ProductionRadii.PropertyChanged -= this.productionRadiiChangedHandler;
        this.ProductionRadii.Clear();
      }

      if (this.ShorteningTable != null)
      {
        this.ShorteningTable.PropertyChanged -= this.shorteningTableIsChangedHandler;
        this.ShorteningTable.Clear();
      }

      if (this.ZShortenings != null)
      {
        this.ZShortenings.PropertyChanged -= this.zshorteningTableIsChangedHandler;
        this.ZShortenings.Clear();
      }

      this.SheetViewModel.Clear();
      this.MachineViewModel.Clear();
    }

    /// <summary>
    /// Aktualisiert den View Model auf Basis der gesetzten Datenentität.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();

			// The selection controls are refreshed before the tables. Each table reloads from the
			// entity set in OnSetPropertiesFromItem.
			this.SheetViewModel.Refresh();
			this.MachineViewModel.Refresh();
			this.ShorteningTable.Refresh();
			this.ProductionRadii.Refresh();
			this.ZShortenings.Refresh();
    }

    /// <summary>
    /// Setzt den aktuellen View Model auf den Zustand für Datenneuanlage.
    /// </summary>
    public void SetNewItem()
    {
      // A new entry starts with no sheet and no machine; the overload that takes a sheet and a
      // machine assigns them after this.
      var newItem = this.Repository.CreateMachineBending(null, null);
      this.Repository.Add(newItem);

      base.SetNewItem(newItem);
      this.ShorteningTable.IsNew = true;
    }

    /// <summary>
    /// Setzt den aktuellen View Model auf den Zustand für Datenneuanlage.
    /// </summary>
    /// <param name="sheet">Gibt die durch den Anwender ausgewählte <see cref="ISheet"/> Entität an.</param>
    /// <param name="machine">Gibt die durch den Anwender ausgewählte <see cref="IMachine"/> Entität an.</param>
    public void SetNewItem(ISheet sheet, IMachine machine)
    {
      this.SetNewItem();

      // Sheet and machine are set only after SetNewItem has bound the view models, so the changes
      // arrive through the item property notifications.
      this.Item.Sheet = sheet;
      this.Item.Machine = machine;
    }

    /// <summary>
    /// Setzt den aktuellen View Model auf den Zustand für Datenneuanlage.
    /// </summary>
    /// <param name="item">Gibt die <see cref="IMachineBending"/> Entität an, die als Kopie angelegt werden soll.</param>
    public void SetNewItemCopy(IMachineBending item)
    {
      IMachineBending newItem = item.Copy();
      // A copied entity is not yet in the repository, so its production radii and Z-shortenings
      // are added one by one along with the entity itself. Adding only the entity would leave its
      // children untracked.
      this.AddToRepository(newItem);

      base.SetNewItem(newItem);
      this.ShorteningTable.IsNew = true;
    }

    /// <summary>
    /// Setzt die Änderungen im View Model an das Datenmodell.
    /// </summary>
    public void FlushToRepository()
    {
      if (this.HasItem)
      {
        // Only the shortening table is flushed explicitly. The radii and Z-shortenings write to
        // the repository directly when they change.
        this.ShorteningTable.FlushToRepository();
      }
    }
    #endregion Public Methods

    /// <summary>
    /// Wird aufgerufen wenn sich die Editiersperre ändert.
    /// </summary>
    protected override void OnEditEnabledChanged()
    {
      base.OnEditEnabledChanged();

      this.showMachineCommand.RaiseCanExecuteChanged();
			this.showSheetCommand.RaiseCanExecuteChanged();      
    }

    /// <summary>
    /// Wird aufgerufen wenn die Werte aus der Entität in den View Model übertragen werden sollen.
    /// </summary>
    protected override void OnSetPropertiesFromItem()
    {
      if (this.HasItem)
      {
        // The parent is assigned only when it differs, to avoid reassigning the same entity on
        // every property sync.
        if (this.ShorteningTable.Parent != this.Item)
        {
          this.ShorteningTable.Parent = this.Item;
        }
        // The child lists are bound to the same entity as the shortening table, and their
        // SetMachineBending calls are no-ops when the entity is unchanged.
        this.ProductionRadii.SetMachineBending(this.Item);
        this.ZShortenings.SetMachineBending(this.Item);

        this.SheetViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.Sheet));
        this.SheetViewModel.SetSheetsSource(this.Repository.GetSheets());

        this.MachineViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.Machine));
        // Machines are listed by name using alphanumeric ordering, so a name containing 2 sorts
        // before one containing 10.
        this.MachineViewModel.SetValuesSource(this.Repository.GetMachines(), (machine) => machine.Name, (machine1, machine2) => { return AlphaNumericComparer.Comparer(machine1.Name, machine2.Name); });
        // The duplicate check runs on every sync from the entity, so a copy or new entry whose
        // pair already exists is flagged at once.
        this.CheckData();
      }
    }

    /// <summary>
    /// Wird aufgerufen wenn die Datenentität eine Eigenschaft geändert hat.
    /// </summary>
    /// <param name="itemPropertyName">Gibt den Namen der Entität Eigenschaft an, die sich geändert hat.</param>
    protected override void OnItemPropertyChanged(string itemPropertyName)
    {
      // A machine change returns early, so only the sheet command is checked after that. Both
      // commands are refreshed because their CanExecute depends on whether the property is set.
      string propertyName = PropertySupport.ExtractPropertyName(() => this.Item.Machine);

      if (itemPropertyName.Equals(propertyName, StringComparison.Ordinal))
      {
        if (this.showMachineCommand != null)
        {
          this.showMachineCommand.RaiseCanExecuteChanged();
        }

        return;
      }

      propertyName = PropertySupport.ExtractPropertyName(() => this.Item.Sheet);
      // The variable is reused here for the sheet property name.
      if (itemPropertyName.Equals(propertyName, StringComparison.Ordinal) && this.showSheetCommand != null)
      {
        this.showSheetCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Behandelt das Ereignis das die Verkürzungs Tabelle sich geändert hat.
    /// </summary>
    /// <param name="sender">Beinhaltet den Absender vom Ereignis.</param>
    /// <param name="e">Beinhaltet die Argumente des Ereignisses.</param>
    private void ShorteningTableChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = PropertySupport.ExtractPropertyName(() => this.ShorteningTable.IsModified);
      if (e.PropertyName.Equals(propertyName, StringComparison.Ordinal))
      {
        // With OR-assignment the modified flag is only ever raised by child tables, never reset,
        // so the parent stays modified even if a table reports IsModified false afterwards.
        this.IsModified |= this.ShorteningTable.IsModified;
      }
    }

    /// <summary>
    /// Behandelt das Ereignis das die Fertigungsradien Tabelle sich geändert hat.
    /// </summary>
    /// <param name="sender">Beinhaltet den Absender vom Ereignis.</param>
    /// <param name="e">Beinhaltet die Argumente des Ereignisses.</param>
    private void ProductionRadiiChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = PropertySupport.ExtractPropertyName(() => this.ProductionRadii.IsModified);
      if (e.PropertyName.Equals(propertyName, StringComparison.Ordinal))
      {
        this.IsModified |= this.ProductionRadii.IsModified;
      }
    }

    /// <summary>
    /// Behandelt das Ereignis das die Z-Verkürzungen Tabelle sich geändert hat.
    /// </summary>
    /// <param name="sender">Beinhaltet den Absender vom Ereignis.</param>
    /// <param name="e">Beinhaltet die Argumente des Ereignisses.</param>
    private void ZShorteningsChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = PropertySupport.ExtractPropertyName(() => this.ZShortenings.IsModified);
      if (e.PropertyName.Equals(propertyName, StringComparison.Ordinal))
      {
        this.IsModified |= this.ZShortenings.IsModified;
      }
    }

    #region Commands

    /// <summary>
    /// Prüft ob die Ansicht zum zugeordneten Blech angezeigt werden kann.
    /// </summary>
    /// <returns>Liefert <c>true</c> wenn ein Blech zugeordnet ist ansonsten <c>false</c>.</returns>
    private bool CanShowSheetAction()
    {
      if (this.HasItem && this.Item.Sheet != null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Aktion zum Anzeigen der Ansicht für das zugeordnete Blech.
    /// </summary>
    private void ShowSheetAction()
    {
      if (this.CanShowSheetAction())
      {
        this.EventAggregator.GetEvent<ShowItemEvent<ISheet>>().Publish(this.Item.Sheet);
      }
    }

    /// <summary>
    /// Prüft ob die Ansicht zur zugeordneten Maschine angezeigt werden kann.
    /// </summary>
    /// <returns>Liefert <c>true</c> wenn einen Maschine zugeordnet ist ansonsten <c>false</c>.</returns>
    private bool CanShowMachineAction()
    {
      if (this.HasItem && this.Item.Machine != null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Aktion zum Anzeigen der Ansicht für die zugeordnete Maschine.
    /// </summary>
    private void ShowMachineAction()
    {
      if (this.CanShowMachineAction())
      {
        this.EventAggregator.GetEvent<ShowItemEvent<IMachine>>().Publish(this.Item.Machine);
      }
    }
    #endregion

    #region Helpers

    #region Mehrbenutzer Support

    /// <summary>
    /// Fügt die gesamte Entität zum Repository hinzu, da die Entität noch nicht im Memory Repository vorhanden ist.
    /// </summary>
    /// <param name="machineBending"><see cref="IMachineBending"/> Entität, die vollständig hinzugefügt werden soll.</param>
    private void AddToRepository(IMachineBending machineBending)
    {
      this.Repository.Add(machineBending);
      foreach (var pr in machineBending.MachineBendingProductionRadii)
      {
        this.Repository.Add(pr);
      }
      foreach (var zs in machineBending.MachineBendingZShortenings)
      {
        this.Repository.Add(zs);
      }
    }
    #endregion Mehrbenutzer Support

    /// <summary>
    /// Behandelt das Ereignis das die Daten eines der Auswahlcontrols geändert hat.
    /// </summary>
    /// <param name="sender">Beinhaltet den Absender vom Ereignis.</param>
    /// <param name="e">Beinhaltet die Argument des Ereignisses.</param>
    private void OnCheckSelectionPropertyViewModels(object sender, PropertyChangedEventArgs e)
    {
      var valuePropertyName = PropertySupport.ExtractPropertyName(() => this.SheetViewModel.Value);
      // Both selection controls share this handler but only the name of the Value property is
      // compared, so a change of either the sheet or the machine selection triggers the check.
      if (string.Equals(e.PropertyName, valuePropertyName, StringComparison.Ordinal))
      {
        this.CheckData();
      }
    }

    /// <summary>
    /// Prüft die aktuelle Kombination von gesetzte Maschine und gesetzte Blech.
    /// </summary>
    private void CheckData()
    {
      string errorMessage = string.Empty;
      ICollection<IMachineBending> machineBendings = this.Repository.GetMachineBendings();
      // The repository also holds the edited item itself, so a count of 1 is the normal case and
      // only a count above 1 means a second entry exists for the same sheet and machine. Sheet and
      // machine are compared by reference, and two entries that both have null for both also count
      // as a duplicate.
      int count = machineBendings.Count(machineBending => machineBending.Sheet == this.Item.Sheet && machineBending.Machine == this.Item.Machine);
      if (count > 1)
      {
        errorMessage = Localization.GetLocalizedMelradexMessage(60773, "Für dieses Blech und diese Maschine sind bereits maschinenbezogene Messwerte vorhanden.");
        // The error is attached to HasError, which was registered with the error behaviour in the
        // constructor, so the duplicate pair shows as a view-model-level error. The empty string
        // in the else branch resets it.
        this.DataErrorInfoBehavior.SetError(() => this.HasError, errorMessage);
      }
      else
      {
        this.DataErrorInfoBehavior.SetError(() => this.HasError, string.Empty);
      }
    }

    #endregion Helpers
  }
}
