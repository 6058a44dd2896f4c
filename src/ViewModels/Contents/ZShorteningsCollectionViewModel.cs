namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.Practices.Prism.Commands;
  using Microsoft.Practices.ServiceLocation;
  using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
  using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;

  /// <summary>
  /// Stellt die View Model Klasse für die Auflistung von Versätzen einer machineBending Kombination zur Verfügung.
  /// </summary>
  public class ZShorteningsCollectionViewModel : EditableItemsCollectionViewModel<IMachineBendingZShortening>, ISetError
  {
    #region Fields

    /// <summary>
    /// Beinhaltet die Delegate Command Instanz, zum Hinzufügen eines neuen Versatzes.
    /// </summary>
    private readonly DelegateCommand addOffsetCommand;

    /// <summary>
    /// Beinhaltet die Delegate Command Instanz, zum entfernen der ausgewählten Versatz Zeile.
    /// </summary>
    private readonly DelegateCommand<Items.ZShorteningViewModel> removeSelectedOffsetCommand;

    /// <summary>
    /// Beinhaltet die in den View Model gesetzte Entität <see cref="IMachineBending"/> beinhalten.
    /// </summary>
    private IMachineBending machineBending;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="ZShorteningsCollectionViewModel"/> Klasse.
    /// </summary>
    public ZShorteningsCollectionViewModel()
    {
      // Items is registered with the error behaviour so that errors set through ISetError are
      // reported for this collection.
      DataErrorInfoBehavior.Add(() => Items);

      this.addOffsetCommand = new DelegateCommand(this.AddOffsetAction, this.CanAddOffsetAction);
      this.removeSelectedOffsetCommand = new DelegateCommand<Items.ZShorteningViewModel>(this.RemoveSelectedOffsetAction, this.CanRemoveSelectedOffsetAction);

      if (!DesignMode.IsInDesignMode)
      {
        // The service locator is not configured in the designer, so the provider is resolved only
        // at run time.
        this.RequestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
      }
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Holt die Überschrift der Ansicht.
    /// </summary>
    public string Title
    {
      get
      {
        if (this.machineBending != null)
        {
          // The title needs both Machine and Sheet to be set; a bending without either throws
          // here.
          return Localization.GetLocalizedMelradexMessage(60660, "Z-Verkürzungen für Maschine {0} und Blech {1}", this.machineBending.Machine.Name, this.machineBending.Sheet.Name);
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Holt das Command zum hinzufuegen eines neuen Versatzes.
    /// </summary>
    public System.Windows.Input.ICommand AddOffsetCommand
    {
      get
      {
        return this.addOffsetCommand;
      }
    }

    /// <summary>
    /// Holt das Command zum entfernen einer Versatz Zeile.
    /// </summary>
    public System.Windows.Input.ICommand RemoveSelectedOffsetCommand
    {
      get
      {
        return this.removeSelectedOffsetCommand;
      }
    }

    /// <summary>
    ///  Holt die Instanz vom Interface <see cref="IInteractionRequestProvider"/> der von der View setzte Notification Service.
    /// </summary>
    internal IInteractionRequestProvider RequestProvider { get; private set; }

    #endregion Properties

    #region Explicit Interface Implementations

    #region ISetError

    /// <summary>
    /// Setzt die Fehlerinformation zu der angegebenen Eigenschaft.
    /// </summary>
    /// <param name="propertyName">Gibt die zu setzen Eigenschaft an.</param>
    /// <param name="errorMessage">Beinhaltet die zu setzen Fehlerinformation.</param>
    void ISetError.SetError(string propertyName, string errorMessage)
    {
      ((ISetError)this.DataErrorInfoBehavior).SetError(propertyName, errorMessage);
    }
    #endregion
    #endregion Explicit Interface Implementations

    #region Public Methods

    /// <summary>
    /// Aktualisiert die Daten in der Ansicht auf Grund der vorher gesetzten Entität.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();

      // Refresh needs SetMachineBending to have been called first, since machineBending is
      // dereferenced without a check.
      this.SetItems(this.machineBending.MachineBendingZShortenings);

      this.Sort();
    }

    /// <summary>
    /// Setzt die Ansicht in einen definierten leeren Zustand zurück.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
    }

    /// <summary>
    /// Setzt die der ViewModel zugrunde liegenden <see cref="IMachineBending"/> Entität.
    /// </summary>
    /// <param name="machineBending">Gibt die machineBending Entität an, die in den ViewModel gesetzt werden soll.</param>
    public void SetMachineBending(IMachineBending machineBending)
    {
      // Setting the same entity again does nothing, so the rows are not rebuilt or re-sorted.
      // Refresh is the way to reload them. A null argument that differs from the current entity
      // throws on the next line.
      if (this.machineBending != machineBending)
      {
        this.machineBending = machineBending;
        this.SetItems(this.machineBending.MachineBendingZShortenings);

        this.Sort();
      }
    }
    #endregion Public Methods

    /// <summary>
    /// Erstellt eine neues MachineBendingZShortening ViewModel für diese Ansicht.
    /// </summary>
    /// <returns>Holt die neu erstellte MachineBendingZShortening ViewModel Instanz.</returns>
    protected override CollectionItemViewModel<IMachineBendingZShortening> CreateItemViewModel()
    {
      return new Items.ZShorteningViewModel();
    }

    /// <summary>
    /// Wird aufgerufen wenn sich die Editiersperre ändert.
    /// </summary>
    protected override void OnEditEnabledChanged()
    {
      base.OnEditEnabledChanged();

      // Both commands read IsEditingEnabled in their CanExecute.
      this.addOffsetCommand.RaiseCanExecuteChanged();
      this.removeSelectedOffsetCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Sortiert die Zeilen anhand der Eigenschaft Offset der Liste an.
    /// </summary>
    private void Sort()
    {
      // Keys are parsed offsets; an offset that fails to parse counts as 0. Rows with the same
      // key, e.g. two unparsable rows, keep their order among themselves.
      List<KeyValuePair<double, Items.ZShorteningViewModel>> keyedItems = new List<KeyValuePair<double, Items.ZShorteningViewModel>>();
      foreach (Items.ZShorteningViewModel item in this.Items)
      {
        double offset;
        if (!PhysicalValue.TryParse(item.Offset, PhysicalUnit.SystemLengthUnit, out offset))
        {
          offset = 0;
        }

        keyedItems.Add(new KeyValuePair<double, Items.ZShorteningViewModel>(offset, item));
      }

      List<KeyValuePair<double, Items.ZShorteningViewModel>> sortedItems = keyedItems.OrderBy(pair => pair.Key).ToList();

      // Each sorted key is moved into its final slot in ascending order, so after step i the first
      // i+1 rows are in order. Offsets 5, 2, 9 become 2, 5, 9 after at most three moves.
      for (int index = 0; index < sortedItems.Count; index++)
      {
        this.Items.Move(this.Items.IndexOf(sortedItems[index].Value), index);
      }
    }

    #region Commands

    /// <summary>
    /// Prüft ob sich der Versatz entfernen lässt.
    /// </summary>
    /// <param name="viewModel">Beinhaltet den View Model, der entfernt werden soll.</param>
    /// <returns>Liefert <c>true</c>, wenn der Versatz entfernt werden kann ansonsten <c>false</c>.</returns>
    private bool CanRemoveSelectedOffsetAction(Items.ZShorteningViewModel viewModel)
    {
      // Removal needs a selected row, whose offset the action reads, and editing enabled.
      return viewModel != null && this.IsEditingEnabled;
    }

    /// <summary>
    /// Aktion zum Entfernen eines Versatzes.
    /// </summary>
    /// <param name="viewModel">Beinhaltet den View Model, der entfernt werden soll.</param>
    private void RemoveSelectedOffsetAction(Items.ZShorteningViewModel viewModel)
    {
      // Deletion happens only after the user confirms. The row is removed from the repository
      // rather than from Items, so the list must update through the repository. RequestProvider is
      // null in design mode, and this call expects it to be set.
      if (this.RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60661, "Soll die Zeile mit dem Versatz '{0}' wirklich gelöscht werden?", viewModel.Offset)))
      {
        this.Repository.Remove(viewModel.Item);
        this.IsModified = true;
      }
    }

    /// <summary>
    /// Prüft ob ein neuer Versatz hinzugefügt werden kann.
    /// </summary>
    /// <returns>Liefert <c>true</c>, wenn der neue Versatz hinzugefügt werden kann ansonsten <c>false</c>.</returns>
    private bool CanAddOffsetAction()
    {
      // Adding needs the interaction provider, because the new value is asked for in a dialog, so
      // the command stays disabled in design mode where the provider is never resolved.
      return this.RequestProvider != null && this.IsEditingEnabled;
    }

    /// <summary>
    /// Aktion zum hinzufügen eines neuen Versatzes.
    /// </summary>
    private void AddOffsetAction()
    {
      double newOffset;
      // CanAddOffsetAction is checked again here because Execute can be invoked directly,
      // bypassing CanExecute. The dialog accepts only lengths greater than zero, so newOffset is
      // positive when the input succeeds.
      if (this.CanAddOffsetAction() && this.RequestProvider.LengthInput(Localization.GetLocalizedMelradexMessage(60783, "Eingabe eines neuen Versatzes"), Localization.GetLocalizedMelradexMessage(60784, "Bitte geben Sie einen neuen Versatz ein."), Localization.GetLocalizedMelradexMessage(60785, "Versatz:"), LengthRange.NonZeroPositive, out newOffset))
      {
        if (!this.TryAddZShortening(newOffset))
        {
          this.RequestProvider.Notification(Localization.GetLocalizedMelradexMessage(60778, "Der eingegebene Versatz '{0}' ist schon vorhanden!", PhysicalValue.ConvertFromSystemLengthToDisplayValue(newOffset)));
        }
      }
    }
    #endregion Commands

    #region Helpers

    /// <summary>
    /// Fügt einen neuen Versatz in die Entität ein.
    /// </summary>
    /// <param name="newOffset">Beinhaltet den neuen Versatz.</param>
    /// <returns>Liefert <c>true</c>, wenn der Versatz eingefügt wurde, ansonsten <c>false</c>.</returns>
    private bool TryAddZShortening(double newOffset)
    {
      string newOffsetDisplayString = PhysicalValue.ConvertFromSystemLengthToDisplayValue(newOffset);

      foreach (Items.ZShorteningViewModel viewModel in this.Items)
      {
        // Duplicates are judged on the display string, not the raw double, so two inputs that
        // differ only below display precision count as the same offset and the second is refused.
        if (string.Equals(newOffsetDisplayString, viewModel.Offset))
        {
          return false;
        }
      }

      // The new row starts with a shortening value of 0. It shows up in Items through the
      // repository, which is why Sort runs only after Add.
      IMachineBendingZShortening newMachineBendingZShortening = this.Repository.CreateMachineBendingZShortening(this.machineBending, newOffset, 0);
      this.Repository.Add(newMachineBendingZShortening);
      this.Sort();

      this.IsModified = true;

      return true;
    }
    #endregion Helpers
  }
}
