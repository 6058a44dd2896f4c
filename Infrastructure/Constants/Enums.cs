using System;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants
{
    /// <summary>
    /// The kind of a yes/no question; it decides the caption and icon of the dialog.
    /// </summary>
    public enum ConfirmationType
    {
        Confirmation,
        DeleteDatasets,
        WarningYesNo,
        YesNo
    }

    public enum SaveConfirmationType
    {
        WarningDiscardOrSave
    }

    /// <summary>
    /// Request asks the current content to be left first; Force clears it without asking.
    /// </summary>
    public enum CloseContentRequest
    {
        Request,
        Force
    }

    public enum ReportType
    {
        ShowReport,
        ShowImportReport
    }

    /// <summary>
    /// What a formulary is assigned to: always a material, and beside it a machine or a pair of
    /// upper and lower tool groups.
    /// </summary>
    public enum FormularyAssignment
    {
        None,
        Material,
        Machine,
        ToolGroupCombination,
        MachineDevelopmentOrOperatorFormular
    }

    /// <summary>
    /// The lengths an input dialog accepts.
    /// </summary>
    public enum LengthRange
    {
        Any,
        NonZeroPositive
    }

    /// <summary>
    /// The angles an input dialog accepts: positive angles, any angle from 0 to 180 degrees
    /// (measurement rows), or 1 to 180 degrees.
    /// </summary>
    public enum AngleRange
    {
        Positive,
        DiedrickangleUneven,
        InclusiveAngle_1_To_180_Degree
    }

    [Flags]
    public enum Coating
    {
        CoatingNone = 0,
        Galvanized = 1,
        Painted = 2
    }

    [Flags]
    public enum FoilType
    {
        FoilTypeNone = 0,
        FoilOneSide = 1,
        FoilBothSides = 2
    }

    public enum MachineBendType
    {
        DownBending,
        Folding
    }

    /// <summary>
    /// The built-in attribute definitions of a sheet.
    /// </summary>
    public enum MelradexAttributeDefinitionType
    {
        SheetCoating,
        SheetFoilType,
        SheetScratchFree
    }

    /// <summary>
    /// The unit system the data is entered in: metric (millimetre) or imperial (inch).
    /// </summary>
    public enum UnitSystemType
    {
        Metric,
        Imperial
    }

    public static class Precisions
    {
        /// <summary>
        /// Two lengths closer than this count as equal.
        /// </summary>
        public const double PrecisionDoubleType = 1e-6;
    }
}
