/*
 * Edits a double-valued property through text. Reading rounds the stored number to an optional
 * count of decimal places. Writing parses the text and stores the number only when parsing
 * succeeds. Instances compare by their stored numbers.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;

    public class DoublePropertyViewModel : StringPropertyViewModel, IComparable<DoublePropertyViewModel>
    {
        public DoublePropertyViewModel()
        {
        }

        /// <summary>
        /// When null, the stored value is shown unrounded. Otherwise midpoints round away from
        /// zero, so with 0 places 2.5 shows as 3 and -2.5 shows as -3.
        /// </summary>
        public int? NumberOfDecimalPlaces { get; set; }

        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(double);
            }
        }

        /// <summary>
        /// Returns 0, treating both sides as equal, when either side has no property or other is
        /// null; otherwise it orders by the stored doubles.
        /// </summary>
        public int CompareTo(DoublePropertyViewModel other)
        {
            var result = 0;
            if (this.HasProperty && other != null && other.HasProperty)
            {
                result = this.GetPropertyValue<double>().CompareTo(other.GetPropertyValue<double>());
            }

            return result;
        }

        protected override string GetConvertedPropertyValue()
        {
            var propertyValue = this.GetPropertyValue<double>();
            if (this.NumberOfDecimalPlaces != null)
            {
                propertyValue = Math.Round(propertyValue, this.NumberOfDecimalPlaces.Value, MidpointRounding.AwayFromZero);
            }

            return propertyValue.ToString();
        }

        protected override void SetConvertedPropertyValue()
        {
            double newValue;
            // Text that fails to parse leaves the stored value unchanged.
            if (PhysicalValue.TryParseStringToDouble(this.Value, out newValue))
            {
                this.SetPropertyValue(newValue);
            }
        }

        protected override bool Validate(out string message)
        {
            var result = false;
            // The string checks run first. The text is parsed only if they pass, and a successful
            // parse already writes the number to the property here.
            if (base.Validate(out message))
            {
                double parsedDouble;
                if (PhysicalValue.TryParseStringToDouble(this.Value, out parsedDouble))
                {
                    this.SetPropertyValue(parsedDouble);
                    result = true;
                }
                else
                {
                    message = Localization.GetLocalizedMelradexMessage(60662, "Bitte geben Sie einen korrekten Zahlenwert ein.");
                }
            }

            return result;
        }
    }
}
