/*
 * Extends the double editor so that empty text means no value: such text stores null, passes
 * validation and is displayed as empty text. Non-empty text goes through the inherited double
 * parsing and rounding.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;

    public class NullableDoublePropertyViewModel : DoublePropertyViewModel, IComparable<NullableDoublePropertyViewModel>
    {
        public NullableDoublePropertyViewModel()
        {
        }

        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(double?);
            }
        }

        /// <summary>
        /// Nullable.Compare places null before any number. If either side has no property or other
        /// is null, the result is 0.
        /// </summary>
        public int CompareTo(NullableDoublePropertyViewModel other)
        {
            var result = 0;
            if (this.HasProperty && other != null && other.HasProperty)
            {
                result = Nullable.Compare(this.GetPropertyValue<double?>(), other.GetPropertyValue<double?>());
            }

            return result;
        }

        protected override string GetConvertedPropertyValue()
        {
            var propertyValue = this.GetPropertyValue<double?>();
            if (this.NumberOfDecimalPlaces != null && propertyValue.HasValue)
            {
                propertyValue = Math.Round(
                    propertyValue.Value,
                    this.NumberOfDecimalPlaces.Value,
                    MidpointRounding.AwayFromZero);
            }

            // A null double? gives an empty string from ToString, which maps back to null through
            // the empty-text path in SetConvertedPropertyValue.
            return propertyValue.ToString();
        }

        protected override void SetConvertedPropertyValue()
        {
            if (string.IsNullOrEmpty(this.Value))
            {
                this.SetPropertyValue(null);
                return;
            }

            base.SetConvertedPropertyValue();
        }

        protected override bool Validate(out string message)
        {
            // Empty text also skips the base string checks, so flags such as NoEmptyString have no
            // effect here.
            if (string.IsNullOrEmpty(this.Value))
            {
                message = string.Empty;
                return true;
            }

            return base.Validate(out message);
        }
    }
}
