/*
 * Compares two named items so that a null item sorts before any item, an item with a null or empty
 * Name sorts before one with a name, and two names compare by culture-sensitive String.Compare.
 */
using System;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public static class Comparison
    {

        public static int CompareCollectionWithNullValues(IHasName value1, IHasName value2)
        {
            if (value1 == null && value2 == null)
            {
                return 0;
            }

            if (value1 == null && value2 != null)
            {
                return -1;
            }

            if (value1 != null && value2 == null)
            {
                return 1;
            }

            // Null and empty names count as equal, so comparing an empty name with a null one
            // gives 0.
            if (string.IsNullOrEmpty(value1.Name) && string.IsNullOrEmpty(value2.Name))
            {
                return 0;
            }

            if (string.IsNullOrEmpty(value1.Name) && !string.IsNullOrEmpty(value2.Name))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(value1.Name) && string.IsNullOrEmpty(value2.Name))
            {
                return 1;
            }

            return String.Compare(value1.Name, value2.Name);
        }
    }
}
