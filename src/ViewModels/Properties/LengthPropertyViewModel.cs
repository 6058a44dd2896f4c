/*
 * Edits a length property that is stored in the system length unit, while showing and accepting
 * text in the length unit from the application settings. Reading converts the stored value to the
 * display unit and rounds it to the configured number of decimal places. Writing parses the text
 * with the display unit and stores its system-unit value. When the units change, bindings are
 * notified that Value changed.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;

    public class LengthPropertyViewModel : StringPropertyViewModel
    {
        public LengthPropertyViewModel()
        {
        }

        public PhysicalUnit DisplayUnit
        {
            get
            {
                return ApplicationSettings.LengthUnit;
            }
        }

        public PhysicalUnit SystemUnit
        {
            get
            {
                return PhysicalUnit.SystemLengthUnit;
            }
        }

        public int NumberOfDecimalPlaces
        {
            get
            {
                return ApplicationSettings.LengthNumberOfDecimalPlaces;
            }
        }

        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(double);
            }
        }

        protected override string GetConvertedPropertyValue()
        {
            return this.ConvertFromSystemLengthToDisplayValue(this.GetPropertyValue<double>());
        }

        protected override void SetConvertedPropertyValue()
        {
            PhysicalValue parsedlengthValue;
            // The display unit is passed to the parse and SystemValue is what gets stored, so the
            // model receives the value in the system unit no matter which unit the user sees.
            if (PhysicalValue.TryParse(this.Value, this.DisplayUnit, out parsedlengthValue))
            {
                this.SetPropertyValue(parsedlengthValue.SystemValue);
            }
        }

        protected override bool Validate(out string message)
        {
            var result = false;
            if (base.Validate(out message))
            {
                PhysicalValue parsedlengthValue;
                // Empty or null text is rejected here before parsing, even when the base string
                // checks would allow an empty string.
                if (!string.IsNullOrEmpty(this.Value) && PhysicalValue.TryParse(this.Value, this.DisplayUnit, out parsedlengthValue))
                {
                    result = true;
                }
                else
                {
                    message = Localization.GetLocalizedMelradexMessage(60648, "Bitte geben Sie einen korrekten Längenwert ein.");
                }
            }

            return result;
        }

        protected override void OnUnitsChanged()
        {
            base.OnUnitsChanged();
            this.OnPropertyChanged(() => this.Value);
        }

        /// <summary>
        /// Builds a new PhysicalValue from the stored number in the system unit, converts it, and
        /// only then rounds, so the rounding applies to the displayed figure rather than to the
        /// stored one.
        /// </summary>
        private string ConvertFromSystemLengthToDisplayValue(double sytemValue)
        {
            var systemLength = new PhysicalValue(sytemValue, this.SystemUnit);
            systemLength.ConvertToUnit(this.DisplayUnit);
            systemLength.Value = Math.Round(systemLength.Value, this.NumberOfDecimalPlaces, MidpointRounding.AwayFromZero);
            return systemLength.ToString();
        }
    }
}
