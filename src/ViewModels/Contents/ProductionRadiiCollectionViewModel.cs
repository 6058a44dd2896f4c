using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>
    /// ViewModel für die Bearbeitung der Fertigungsradien.
    /// </summary>
    public class ProductionRadiiCollectionViewModel : EditableItemsCollectionViewModel<IMachineBendingProductionRadius>, ISetError
    {
        #region Fields

        // 
        // Die Dokumentation zu Kommandos in Prism finden Sie unter: http://compositewpf.codeplex.com/documentation
        //
        private readonly DelegateCommand addProductionRadiusCommand;
        private readonly DelegateCommand<ProductionRadiusViewModel> removeSelectedProductionRadiusCommand;

        private IMachineBending machineBending;
        #endregion

        #region Constructors

        /// <summary>
        ///  Initialisiert eine neue Instanz der <see cref="ProductionRadiiCollectionViewModel"/> Klasse.
        /// </summary>
        public ProductionRadiiCollectionViewModel()
        {
            // Hinzufügen des Behaviors für das DataErrorInfo Handling
            DataErrorInfoBehavior.Add(() => this.Items);

            // Definition der verwendten Kommandos
            this.addProductionRadiusCommand = new DelegateCommand(this.AddProductionRadiusAction, this.CanAddProductionRadiusAction);
            this.removeSelectedProductionRadiusCommand = new DelegateCommand<ProductionRadiusViewModel>(this.RemoveSelectedProductionRadiusAction, this.CanRemoveSelectedProductionRadiusAction);

            // In design mode no provider is resolved, so RequestProvider stays null and
            // CanAddProductionRadiusAction returns false.
            if (DesignMode.IsInDesignMode == false)
            {
                this.RequestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets den Titel des <see cref="ProductionRadiiCollectionViewModel"/>.
        /// </summary>
        public string Title
        {
            get
            {
                // Until a machine bending is set, the title is empty instead of formatted.
                if (this.machineBending != null)
                {
                    return Localization.GetLocalizedMelradexMessage(60659, "Fertigungsradien für Maschine {0} und Blech {1}", this.machineBending.Machine.Name, this.machineBending.Sheet.Name);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets das Kommando zum hinzufügen eines Fertigungsradiuses.
        /// </summary>
        public ICommand AddProductionRadiusCommand
        {
            get { return this.addProductionRadiusCommand; }
        }

        /// <summary>
        /// Gets das Kommando zum Löschen des ausgewählten Fertigungsradiuses.
        /// </summary>
        public ICommand RemoveSelectedProductionRadiusCommand
        {
            get { return this.removeSelectedProductionRadiusCommand; }
        }
        
        /// <summary>
        /// Gets den Bereitsteller für Eingabe-Anforderungen.
        /// </summary>
        internal IInteractionRequestProvider RequestProvider { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Erzeugt eine textuelle Darstellung des aktuellen Objektes.
        /// </summary>
        /// <returns>Textuelle Darstellung des aktuellen Objektes.</returns>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Aktualisiert den ViewModel auf Grundlage der eingestellten Biegemaschine.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Refresh assumes SetMachineBending has already run; with no machine bending set, the
            // dereference throws.
            this.SetItems(this.machineBending.MachineBendingProductionRadii);

            this.Sort();
        }

        /// <summary>
        /// Setzt die Einstellungen im <see cref="ViewModels.Contents.ProductionRadiiCollectionViewModel"/> zurück.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Setzt eine benutzerdefinierte Fehlermeldung auf eine bestimmte Eigenschaft innerhalb der <see cref="ProductionRadiiCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="propertyName">Name der Eigenschaft.</param>
        /// <param name="errorMessage">Fehlermeldung.</param>
        void ISetError.SetError(string propertyName, string errorMessage)
        {
            ((ISetError)this.DataErrorInfoBehavior).SetError(propertyName, errorMessage);
        }
        #endregion

        #region CallBack Methods

        /// <summary>
        /// Setzt die zu bearbeitende BiegeMaschine.
        /// </summary>
        /// <param name="machineBending">Zu bearbeitende BiegeMaschine.</param>
        public void SetMachineBending(IMachineBending machineBending)
        {
            // Passing the same instance again keeps the current items and order; a different
            // instance reloads and re-sorts them.
            if (this.machineBending != machineBending)
            {
                this.machineBending = machineBending;
                // machineBending must not be null here, because its radii are read without a
                // check.
                this.SetItems(machineBending.MachineBendingProductionRadii);

                this.Sort();
            }
        }
        
        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IMachineBendingProductionRadius> CreateItemViewModel()
        {
            return new ProductionRadiusViewModel();
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich die Systemfähigkeit zum Bearbeiten geändert hat.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();

            // Both commands depend on IsEditingEnabled, so bound buttons must re-query CanExecute
            // when it changes.
            this.addProductionRadiusCommand.RaiseCanExecuteChanged();
            this.removeSelectedProductionRadiusCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Sortiert die Einträge.
        /// </summary>
        private void Sort()
        {
            // Keys are the parsed opening angles; items with the same parsed angle keep their
            // order among themselves.
            var keyedItems = new List<KeyValuePair<double, ProductionRadiusViewModel>>();

            foreach (ProductionRadiusViewModel viewModel in this.Items)
            {
                double inclusiveAngle;
                if (PhysicalValue.TryParse(viewModel.InclusiveAngle, PhysicalUnit.SystemAngleUnit, out inclusiveAngle) == false)
                {
                    // An angle that cannot be parsed sorts as 0, ahead of every valid angle.
                    inclusiveAngle = 0d;
                }
                // Duplicate display strings are blocked in TryAddProductionRadius, but an edited
                // angle may still parse to the same double as another row.
                keyedItems.Add(new KeyValuePair<double, ProductionRadiusViewModel>(inclusiveAngle, viewModel));
            }

            var sortedItems = keyedItems.OrderBy(pair => pair.Key).ToList();

            for (int i = 0; i < sortedItems.Count; i++)
			{
                // Moving the i-th smallest item to index i leaves items 0..i-1 already in place,
                // so one pass sorts ascending; for angles 90, 30, 60 the moves give 30, 60, 90.
                this.Items.Move(this.Items.IndexOf(sortedItems[i].Value), i);
		    }
        }
        #endregion

        #region Command Methods

        /// <summary>
        /// Entfernt das in den ViewModels ausgewählte Fertigungsradius.
        /// </summary>
        /// <returns>Zeigt an, ob der Vorgang erlaubt ist.</returns>
        private bool CanRemoveSelectedProductionRadiusAction(ProductionRadiusViewModel viewModel)
        {
            // Unlike adding, removing does not check RequestProvider, and the action below calls
            // it directly. It needs a selected row, whose angle the action reads.
            return viewModel != null && this.IsEditingEnabled;
        }
        /// <summary>
        /// Entfernt das in den ViewModels ausgewählte Fertigungsradius.
        /// </summary>
        private void RemoveSelectedProductionRadiusAction(ProductionRadiusViewModel viewModel)
        {
            // Frage nach, ob das Fertigungsradius gelöscht werden soll.
            if (this.RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60651,
                    "Soll die Zeile mit dem Öffnungswinkel '{0}' wirklich gelöscht werden?", viewModel.InclusiveAngle), ConfirmationType.Confirmation))
            {
                // The item is removed through the repository only, and Items is not changed here.
                Repository.Remove(viewModel.Item);
                this.IsModified = true;
            }
        }

        /// <summary>
        /// Fügt ein neues Fertigungsradius hinzu.
        /// </summary>
        /// <returns>Zeigt an, ob der Vorgang erlaubt ist.</returns>
        private bool CanAddProductionRadiusAction()
        {
            return this.RequestProvider != null && this.IsEditingEnabled;
        }
        /// <summary>
        /// Fügt ein neues Fertigungsradius hinzu.
        /// </summary>
        private void AddProductionRadiusAction()
        {
            // This check repeats CanExecute so that a direct call cannot bypass editing or
            // provider state.
            if (this.CanAddProductionRadiusAction())
            {
                double input;
                // The angle prompt limits input to an opening angle range of 1 to 180 degrees.
                const AngleRange angleRange = AngleRange.InclusiveAngle_1_To_180_Degree;

                if (this.RequestProvider.AngleInput(Localization.GetLocalizedMelradexMessage(60802,
                            "Eingabe eines neuen Öffnungswinkels"),
                        Localization.GetLocalizedMelradexMessage(60803,
                            "Bitte geben Sie einen neuen Öffnungswinkel ein."),
                        Localization.GetLocalizedMelradexMessage(60804,
                            "Öffnungswinkel:"),
                        angleRange, out input))
                {
                    if (this.TryAddProductionRadius(input) == false)
                    {
                        this.RequestProvider.Notification(Localization.GetLocalizedMelradexMessage(60776,
                            "Der eingegebene Öffnungswinkel '{0}' ist schon vorhanden!",
                            PhysicalValue.ConvertFromSystemAngleToDisplayValue(input)));
                    }
                }
            }
        }

        private bool TryAddProductionRadius(double newAngle)
        {
            // Winkel-Wert in Anwender-Einheit umwandeln, damit die Duplikatsprüfung im Anwender-Wert erfolgt 
            string newAngleDisplayString = PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle);
            // Prüfen ob ein ProductionRadius mit diesem Öffnungswinkel bereits im Datenbestand vorhanden ist.
            foreach (ProductionRadiusViewModel viewModel in this.Items)
            {
                if (String.Equals(newAngleDisplayString,viewModel.InclusiveAngle))
                {
                    return false;
                }
            }

            // A new radius starts with a value of 0 for the given angle and this machine bending.
            IMachineBendingProductionRadius newMachineBendingProductionRadius = this.Repository.CreateMachineBendingProductionRadius(this.machineBending, newAngle, 0d);
            this.Repository.Add(newMachineBendingProductionRadius);
            // Sorting right after the add expects the new item to be in Items already.
            this.Sort();

            return true;
        }
        #endregion
    }
}
