/*
 * Presents the measurements of one tool group bending as an editable list of row view models kept
 * in sorted order, with commands to add and remove rows. SetToolGroupBending supplies the source
 * and loads its measurements, and Refresh reloads from that same source; both then sort the rows.
 * Adding asks the user for an angle through the interaction provider and creates the row in the
 * repository, and removing asks for confirmation first. Each successful change sets IsModified,
 * and the commands' availability follows the editing flag.
 */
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
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    public class MeasurementsCollectionViewModel : EditableItemsCollectionViewModel<IToolGroupBendingMeasurements>, ISetError
    {
        #region add

        /// <summary>
        /// Explicit implementation that passes the error on to the shared error-info behavior, so
        /// callers holding an ISetError reach the same store the view model validates with.
        /// </summary>
        void ISetError.SetError(string propertyName, string errorMessage)
        {
            ((ISetError) DataErrorInfoBehavior).SetError(propertyName, errorMessage);
        }

        #endregion

        #region public Properties

        public string Title
        {
            get { return Localization.GetLocalizedMelradexMessage(60603, "Messwerte"); }
        }

        internal IInteractionRequestProvider RequestProvider { get; private set; }

        #endregion

        public MeasurementsCollectionViewModel()
        {
            // Registers the Items property with the error-info behavior so errors set through
            // ISetError can be attached to the list.
            DataErrorInfoBehavior.Add(() => Items);

            addMeasurementCommand = new DelegateCommand(AddMeasurementAction, CanAddMeasurementAction);
            removeSelectedMeasurementCommand = new DelegateCommand<ToolGroupBendingMeasurementsViewModel>(RemoveSelectedMeasurementAction, CanRemoveSelectedMeasurementAction);

            if (!DesignMode.IsInDesignMode)
            {
                // Resolved only at runtime; in design mode it stays null.
                RequestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
            }
        }

        #region override

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Expects SetToolGroupBending to have been called first, since it reloads from the stored
        /// tool group bending.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            SetItems(toolGroupBending.ToolGroupBendingMeasurements);
            Sort();
        }

        public override void Clear()
        {
            base.Clear();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Reloads only when a different object is passed; passing the current one again does
        /// nothing, so use Refresh to reread its measurements.
        /// </summary>
        public void SetToolGroupBending(IToolGroupBending toolGroupBending)
        {
            if (this.toolGroupBending != toolGroupBending)
            {
                this.toolGroupBending = toolGroupBending;
                SetItems(toolGroupBending.ToolGroupBendingMeasurements);
                Sort();
            }
        }

        #endregion

        #region fields

        private IToolGroupBending toolGroupBending;

        private readonly DelegateCommand addMeasurementCommand;
        private readonly DelegateCommand<ToolGroupBendingMeasurementsViewModel> removeSelectedMeasurementCommand;

        #endregion

        #region methods

        /// <summary>
        /// Called by the base class to make one row view model per measurement item.
        /// </summary>
        protected override CollectionItemViewModel<IToolGroupBendingMeasurements> CreateItemViewModel()
        {
            return new ToolGroupBendingMeasurementsViewModel();
        }

        /// <summary>
        /// Both commands' CanExecute checks read IsEditingEnabled, so bound controls must be told
        /// to re-query when it changes.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();
            addMeasurementCommand.RaiseCanExecuteChanged();
            removeSelectedMeasurementCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reorders in place with Move instead of rebuilding, keeping the existing row instances.
        /// Example: rows [C, A, B] sort to [A, B, C]; at i=0 A moves from index 1 to 0 giving [A,
        /// C, B], at i=1 B moves from 2 to 1 giving [A, B, C], and at i=2 C is already in place.
        /// </summary>
        private void Sort()
        {
            var itemsList = Items.ToList();
            itemsList.Sort(ToolGroupBendingMeasurementsViewModel.Compare);
            for (var i = 0; i < itemsList.Count; i++)
                Items.Move(Items.IndexOf(itemsList[i]), i);
        }

        #endregion

        #region Commands

        #region RemoveSelectedMeasurement

        public ICommand RemoveSelectedMeasurementCommand
        {
            get { return removeSelectedMeasurementCommand; }
        }

        /// <summary>
        /// Both commands need an interaction provider, since they prompt the user, and editing must
        /// be enabled. Without the provider, as in design mode, they stay disabled. Removing also
        /// needs a selected row.
        /// </summary>
        private bool CanRemoveSelectedMeasurementAction(ToolGroupBendingMeasurementsViewModel viewModel)
        {
            return viewModel != null && RequestProvider != null && IsEditingEnabled;
        }

        private void RemoveSelectedMeasurementAction(ToolGroupBendingMeasurementsViewModel viewModel)
        {
            // Rechecked here because Execute can be invoked without a prior CanExecute call.
            if (CanRemoveSelectedMeasurementAction(viewModel))
            {
                // The confirmation shows the row's displayed angle text.
                if (RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60651, "Soll die Zeile mit dem Öffnungswinkel '{0}' wirklich gelöscht werden?", viewModel.InclusiveAngle)))
                {
                    Repository.Remove(viewModel.Item);
                    IsModified = true;
                }
            }
        }

        #endregion

        #region AddMeasurement

        public ICommand AddMeasurementCommand
        {
            get { return addMeasurementCommand; }
        }

        private bool CanAddMeasurementAction()
        {
            return RequestProvider != null && IsEditingEnabled;
        }

        private void AddMeasurementAction()
        {
            if (CanAddMeasurementAction())
            {
                double newAngle;
                // The input dialog limits the entered angle to this range.
                const AngleRange possibleAngleRange = AngleRange.DiedrickangleUneven;
                if (RequestProvider.AngleInput(Localization.GetLocalizedMelradexMessage(60656, "Eingabe eines neuen Öffnungswinkels"),
                                               Localization.GetLocalizedMelradexMessage(60657, "Bitte geben Sie einen neuen Öffnungswinkel ein."),
                                               Localization.GetLocalizedMelradexMessage(60658, "Öffnungswinkel:"), possibleAngleRange, out newAngle))
                {
                    // A false result means the angle was refused as a duplicate; a zero angle gets
                    // its own message because up to two zero rows are allowed.
                    var measurementAdded = TryAddMeasurement(newAngle);
                    if (!measurementAdded)
                    {
                        //Meldung, dass die Zeile bereits vorhanden oder ein unzulässiger Wert verwendet wurde
                        if (Math.Abs(newAngle) < Precisions.PrecisionDoubleType)
                        {
                            RequestProvider.Notification(Localization.GetLocalizedMelradexMessage(60777, "Für Umschläge mit dem Öffnungswinkel 0° sind nur 2 Einträge erlaubt!",
                                                                                              PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle)));
                        }
                        else
                        {
                            RequestProvider.Notification(Localization.GetLocalizedMelradexMessage(60776, "Der eingegebene Öffnungswinkel '{0}' ist schon vorhanden!",
                                                                                             PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates are found by comparing display strings, so two angles that show as the same
        /// text count as equal even if their stored values differ slightly.
        /// </summary>
        private bool TryAddMeasurement(double newAngle)
        {
            var measurementAdded = false;
            var newAngleString = PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle);
            var numberOfSameAngle = 0;
            foreach (ToolGroupBendingMeasurementsViewModel item in Items)
            {
                if (string.Equals(newAngleString, item.InclusiveAngle))
                    numberOfSameAngle += 1;
            }

            // A new angle is accepted when no row shows it, and a near-zero angle also when
            // exactly one zero row exists. Example: the first zero row sees a count of 0 and is
            // added, the second sees 1 and is added, and a third sees 2 and is refused.
            if (numberOfSameAngle == 0 || (Math.Abs(newAngle) < Precisions.PrecisionDoubleType && numberOfSameAngle == 1))
            {
                // The new measurement starts with the entered angle and zero for its two other
                // values.
                var toolGroupBendingMeasurements = Repository.CreateToolGroupBendingMeasurements(toolGroupBending, newAngle, 0.0, 0.0);
                Repository.Add(toolGroupBendingMeasurements);
                // Sort runs right after the repository add so the rows are put back in comparison
                // order.
                Sort();
                IsModified = true;
                measurementAdded = true;
            }

            return measurementAdded;
        }

        #endregion

        #endregion
    }
}
