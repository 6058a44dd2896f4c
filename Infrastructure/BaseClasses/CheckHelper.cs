/*
 * Validates entered texts. Each public check returns whether the text passes and, through the
 * shared Check helper, puts either an empty message or a German error text into message. Apart
 * from CheckNoEmptyString, the text checks pass on null, so each check tests one rule and callers
 * combine them.
 */
using System;
using System.IO;
using System.Linq;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses
{
    /// <summary>
    /// Checks of entered texts. Each gives an empty message when the text passes and a German
    /// message otherwise.
    /// </summary>
    public static class CheckHelper
    {
        public static bool CheckNoEmptyString(string value, out string message)
        {
            return Check(!string.IsNullOrEmpty(value), "Der Text darf nicht leer sein.", out message);
        }

        public static bool CheckNoWhitespacesOnly(string value, out string message)
        {
            // An empty text passes here and is left to CheckNoEmptyString. A text of spaces such
            // as "   " trims to length 0 and fails.
            return Check(string.IsNullOrEmpty(value) || value.Trim().Length > 0, "Der Text darf nicht nur aus Leerzeichen bestehen.", out message);
        }

        public static bool CheckNoLeadingOrTrailingWhitespaces(string value, out string message)
        {
            // A text equal to its own trim has no outer white space, so " a" trims to "a" and
            // fails.
            return Check(value == null || value.Trim() == value, "Der Text darf nicht mit Leerzeichen beginnen oder enden.", out message);
        }

        public static bool CheckNoWhitespaces(string value, out string message)
        {
            return Check(value == null || !value.Any(char.IsWhiteSpace), "Der Text darf keine Leerzeichen enthalten.", out message);
        }

        public static bool CheckNoControlCharcters(string value, out string message)
        {
            return Check(value == null || !value.Any(char.IsControl), "Der Text darf keine Steuerzeichen enthalten.", out message);
        }

        public static bool CheckValidFileName(string value, out string message)
        {
            return Check(value == null || value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0, "Der Text ist kein gültiger Dateiname.", out message);
        }

        public static bool CheckValidPathName(string value, out string message)
        {
            return Check(value == null || value.IndexOfAny(Path.GetInvalidPathChars()) < 0, "Der Text ist kein gültiger Pfad.", out message);
        }

        public static bool CheckValidFullFileName(string value, out string message)
        {
            // The path check runs first. When it fails, && skips the file-name check and message
            // keeps the path error. Otherwise message is overwritten by the check of the part
            // after the last directory separator.
            return CheckValidPathName(value, out message) && CheckValidFileName(Path.GetFileName(value), out message);
        }

        /// <summary>
        /// An attribute value is a truth value, a text or an enumeration value.
        /// </summary>
        public static bool CheckAttributeValueType(object value, out string message)
        {
            // A null value fails, since it is none of the three types.
            return Check(value is bool || value is string || value is Enum, "Der Attributwert hat einen nicht unterstützten Typ.", out message);
        }

        private static bool Check(bool isValid, string error, out string message)
        {
            message = isValid ? string.Empty : error;
            return isValid;
        }
    }
}
