/*
 * Turns the modules' requests into modal dialogs owned by the main window. Questions and notes go
 * through message boxes. Text, length and angle inputs all open an InputWindow; the length and
 * angle inputs go through NumberInput, which parses the accepted text again with the same unit the
 * check used, so the caller gets a number and not just text.
 */
using System;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// The host's dialogs: message boxes for questions and notes, and <see cref="InputWindow"/>
    /// for texts, lengths and angles. Lengths and angles are returned in system units.
    /// </summary>
    public class InteractionRequestProvider : IInteractionRequestProvider
    {
        public bool Confirmation(string message, ConfirmationType type = ConfirmationType.Confirmation)
        {
            var caption = "Bestätigung";
            var image = MessageBoxImage.Question;
            // Plain Confirmation, and any type not listed below, keeps the question caption and
            // icon.
            switch (type)
            {
                case ConfirmationType.DeleteDatasets:
                    caption = "Daten löschen";
                    image = MessageBoxImage.Warning;
                    break;
                case ConfirmationType.WarningYesNo:
                    caption = "Warnung";
                    image = MessageBoxImage.Warning;
                    break;
            }

            return MessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.YesNo, image) == MessageBoxResult.Yes;
        }

        public void Notification(string message)
        {
            MessageBox.Show(Application.Current.MainWindow, message, "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Yes saves, No discards, Cancel keeps the content.
        /// </summary>
        public bool DiscardOrSaveConfirmation(string message, out bool save, SaveConfirmationType type)
        {
            var result = MessageBox.Show(Application.Current.MainWindow, message, "Ungespeicherte Daten", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            // Example: No gives save false and returns true, so the caller discards. The box's
            // close button counts as Cancel and returns false.
            save = result == MessageBoxResult.Yes;
            return result != MessageBoxResult.Cancel;
        }

        public bool TextInput(string title, string message, string label, out string text)
        {
            text = null;
            // The check always returns an empty text, so any input, even an empty one, is
            // accepted.
            var window = new InputWindow(title, message, label, input => string.Empty);
            if (window.ShowDialog() == true)
            {
                text = window.Input;
                return true;
            }

            return false;
        }

        public bool LengthInput(string title, string message, string label, LengthRange range, out double systemValue)
        {
            // The display unit is read once, when the dialog opens, and the typed value is parsed
            // in it.
            var displayUnit = ServiceLocator.Current.GetInstance<IApplicationSettings>().LengthUnit;
            return NumberInput(title, message, label, out systemValue, input =>
            {
                double value;
                // LengthRange.Any takes any parsed value, including zero and negative ones. Every
                // other range asks for more than zero, so 0 is refused.
                var isValid = PhysicalValue.TryParse(input, displayUnit, out value) && (range == LengthRange.Any || value > 0);
                return isValid ? string.Empty : Infrastructure.Localization.GetLocalizedMelradexMessage(60648, "Bitte geben Sie einen korrekten Längenwert ein.");
            }, displayUnit);
        }

        /// <summary>
        /// Positive takes angles above 0°, DiedrickangleUneven 0° to 180°, and
        /// InclusiveAngle_1_To_180_Degree 1° to 180°.
        /// </summary>
        public bool AngleInput(string title, string message, string label, AngleRange range, out double systemValue)
        {
            // Angles are typed, checked and returned in the system angle unit. The length-unit
            // setting does not affect them.
            return NumberInput(title, message, label, out systemValue, input =>
            {
                double value;
                // Example: 0 passes only DiedrickangleUneven. 0.5 fails only the 1° to 180° check,
                // and 180 passes all three. Any range other than the first two gets the 1° to 180°
                // check.
                var isValid = PhysicalValue.TryParse(input, PhysicalUnit.SystemAngleUnit, out value)
                    && (range == AngleRange.Positive ? value > 0
                        : range == AngleRange.DiedrickangleUneven ? value >= 0 && value <= 180
                        : value >= 1 && value <= 180);
                return isValid ? string.Empty : Infrastructure.Localization.GetLocalizedMelradexMessage(60649, "Bitte geben Sie einen korrekten Winkelwert ein.");
            }, PhysicalUnit.SystemAngleUnit);
        }

        private static bool NumberInput(string title, string message, string label, out double systemValue, Func<string, string> validate, PhysicalUnit unit)
        {
            // systemValue stays 0 when the dialog is cancelled.
            systemValue = 0;
            var window = new InputWindow(title, message, label, validate);
            if (window.ShowDialog() == true)
            {
                // The window returns only text, so the value is parsed a second time with the unit
                // the check used.
                return PhysicalValue.TryParse(window.Input, unit, out systemValue);
            }

            return false;
        }
    }
}
