using System;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses
{
    /// <summary>
    /// A text shown in a list column that sorts alphanumerically, so "S2" comes before "S10".
    /// </summary>
    public class AlphaNumericString : IComparable
    {
        private readonly string text;

        public AlphaNumericString(string text)
        {
            this.text = text;
        }

        public int CompareTo(object obj)
        {
            return AlphaNumericComparer.Comparer(text, (obj as AlphaNumericString)?.text);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
