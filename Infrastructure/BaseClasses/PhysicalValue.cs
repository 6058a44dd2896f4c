using System;
using System.Globalization;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses
{
    /// <summary>
    /// The units of lengths and angles. The data is kept in the system units, millimetre and
    /// degree; lengths may be shown in millimetre or inch.
    /// </summary>
    public enum PhysicalUnit
    {
        Millimeter,
        Inch,
        Degree,
        SystemLengthUnit = Millimeter,
        SystemAngleUnit = Degree
    }

    /// <summary>
    /// A value with its unit. Its text carries the unit ("2,5 mm", "1 in", "90°"), so a text
    /// shown in a display unit parses back to the same system value.
    /// </summary>
    public class PhysicalValue
    {
        private const double MillimetersPerInch = 25.4;
        private const int AngleNumberOfDecimalPlaces = 2;

        public PhysicalValue(double value, PhysicalUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; set; }

        private PhysicalUnit Unit { get; set; }

        /// <summary>
        /// The value in the system unit of its kind.
        /// </summary>
        public double SystemValue
        {
            get { return Unit == PhysicalUnit.Inch ? Value * MillimetersPerInch : Value; }
        }

        /// <summary>
        /// Converts between millimetre and inch; an angle stays in degrees.
        /// </summary>
        public void ConvertToUnit(PhysicalUnit unit)
        {
            if (IsLength(unit) != IsLength(Unit))
            {
                throw new ArgumentException("A length cannot be converted into an angle.", nameof(unit));
            }

            Value = unit == PhysicalUnit.Inch ? SystemValue / MillimetersPerInch : SystemValue;
            Unit = unit;
        }

        public override string ToString()
        {
            return Value.ToString("0.##########", CultureInfo.CurrentCulture) + Symbol(Unit);
        }

        /// <summary>
        /// Parses a number in the current culture, optionally followed by a unit; text without a
        /// unit is in defaultUnit. A unit of another kind than defaultUnit fails. T is double (the
        /// value in system units) or PhysicalValue.
        /// </summary>
        public static bool TryParse<T>(string text, PhysicalUnit defaultUnit, out T result)
        {
            result = default(T);
            if (text == null)
            {
                return false;
            }

            var numberText = text.Trim();
            var unit = defaultUnit;
            foreach (PhysicalUnit candidate in new[] { PhysicalUnit.Millimeter, PhysicalUnit.Inch, PhysicalUnit.Degree })
            {
                var symbol = Symbol(candidate).Trim();
                if (numberText.EndsWith(symbol, StringComparison.OrdinalIgnoreCase))
                {
                    unit = candidate;
                    numberText = numberText.Substring(0, numberText.Length - symbol.Length).TrimEnd();
                    break;
                }
            }

            double number;
            if (IsLength(unit) != IsLength(defaultUnit) || !TryParseStringToDouble(numberText, out number))
            {
                return false;
            }

            var value = new PhysicalValue(number, unit);
            result = typeof(T) == typeof(double) ? (T)(object)value.SystemValue : (T)(object)value;
            return true;
        }

        /// <summary>
        /// A plain number in the current culture.
        /// </summary>
        public static bool TryParseStringToDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// The text of a system length in the display unit and decimal places of the settings.
        /// </summary>
        public static string ConvertFromSystemLengthToDisplayValue(double systemValue)
        {
            var settings = ServiceLocator.Current.GetInstance<IApplicationSettings>();
            return ConvertFromSystemToDisplayValue(systemValue, settings.LengthUnit, settings.LengthNumberOfDecimalPlaces);
        }

        public static string ConvertFromSystemAngleToDisplayValue(double systemValue)
        {
            return ConvertFromSystemToDisplayValue(systemValue, PhysicalUnit.SystemAngleUnit, AngleNumberOfDecimalPlaces);
        }

        public static string ConvertFromSystemToDisplayValue(double systemValue, PhysicalUnit displayUnit, int decimals)
        {
            var value = new PhysicalValue(systemValue, IsLength(displayUnit) ? PhysicalUnit.SystemLengthUnit : PhysicalUnit.SystemAngleUnit);
            value.ConvertToUnit(displayUnit);
            return value.Value.ToString("F" + decimals, CultureInfo.CurrentCulture) + Symbol(displayUnit);
        }

        private static bool IsLength(PhysicalUnit unit)
        {
            return unit != PhysicalUnit.Degree;
        }

        private static string Symbol(PhysicalUnit unit)
        {
            switch (unit)
            {
                case PhysicalUnit.Inch:
                    return " in";
                case PhysicalUnit.Degree:
                    return "°";
                default:
                    return " mm";
            }
        }
    }
}
