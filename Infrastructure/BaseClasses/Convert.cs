/*
 * Maps a machine bend type to its German display name.
 */
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses
{
    /// <summary>
    /// Display names of constants.
    /// </summary>
    public static class Convert
    {
        public static string ConvertToString(MachineBendType machineBendType)
        {
            switch (machineBendType)
            {
                case MachineBendType.Folding:
                    return "Schwenkbiegen";
                // Every value other than Folding gets the down-bending name, including DownBending
                // and undefined numbers.
                default:
                    return "Gesenkbiegen";
            }
        }
    }
}
