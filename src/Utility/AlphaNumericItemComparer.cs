/*
 * Orders sheet-metal entities by passing their Name values to AlphaNumericComparer.Comparer,
 * offered both as a static method and as an IComparer instance.
 */
using System.Collections.Generic;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class AlphaNumericItemComparer<Entity> : IComparer<Entity> where Entity:ISheetMetalData,IHasName
    {
        public static int Comparer(Entity x, Entity y)
        {
            return AlphaNumericComparer.Comparer(x.Name, y.Name);
        }


        /// <summary>
        /// The instance method delegates to the static one, so both forms always give the same
        /// order.
        /// </summary>
        public int Compare(Entity x, Entity y)
        {
            return Comparer(x, y);
        }
    }
}
