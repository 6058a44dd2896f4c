/*
 * Orders strings for sorting. The instance Compare hands on to the static Comparer, which walks
 * both strings with separate indices, reading whole digit runs through ReadDigits and otherwise
 * taking one character at a time. When one string runs out, ties are broken by how much is left
 * over, and then by a culture compare of the whole strings.
 */
using System.Collections.Generic;

namespace Melradex.Software.Shared.Cad.Common.Comparer
{
    /// <summary>
    /// Compares texts so that runs of digits compare by their numeric value: "Item2" comes before
    /// "Item10". Other characters compare by the current culture, ignoring case first; null comes
    /// first.
    /// </summary>
    public class AlphaNumericComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return Comparer(x, y);
        }

        public static int Comparer(string x, string y)
        {
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                int result;
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    // Leading zeros are dropped, so "007" and "7" count as the same number. The
                    // longer digit string is the larger number, so "10" beats "9" by length 2
                    // against 1. Equal lengths compare digit by digit, which keeps arbitrarily
                    // long runs from overflowing a numeric type.
                    var numberX = ReadDigits(x, ref i).TrimStart('0');
                    var numberY = ReadDigits(y, ref j).TrimStart('0');
                    result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                }
                else
                {
                    result = string.Compare(x[i].ToString(), y[j].ToString(), System.StringComparison.CurrentCultureIgnoreCase);
                    i++;
                    j++;
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // The string with more characters left sorts later, so "Item" comes before "Item2".
            // When both end together, as "a07" and "a7" do after their digit runs compare equal,
            // the full culture compare decides.
            var lengthResult = (x.Length - i).CompareTo(y.Length - j);
            return lengthResult != 0 ? lengthResult : string.Compare(x, y, System.StringComparison.CurrentCulture);
        }

        private static string ReadDigits(string text, ref int index)
        {
            var start = index;
            while (index < text.Length && char.IsDigit(text[index]))
            {
                index++;
            }

            return text.Substring(start, index - start);
        }
    }
}
