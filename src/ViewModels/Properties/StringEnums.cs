/*
 * Defines two flag enumerations: one lists rules a string must satisfy, the other selects
 * automatic corrections. Each value is a power of two, so values combine with bitwise OR.
 */
#region Using Directives

using System;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    #region StringCharacteristics Enumeration

    [Flags]
    public enum StringCharacteristics
    {
        Undefined = 0x0000,

        NoEmptyString = 0x0001,                     // 1
        NoWhitespacesOnly = 0x0002,                 // 2
        NoLeadingOrTrailingWhitespaces = 0x0004,    // 4
        NoWhitespaces = 0x0008,                     // 8
        NoControlCharacters = 0x0010,               // 16
        ValidFileName = 0x0020,                     // 32
        ValidPathName = 0x0040,                     // 64
        ValidFullFileName = 0x0080,                 // 128

        /// <summary>
        /// Composite rule: 1 | 2 | 16 = 19, so a valid name must be non-empty, not only whitespace
        /// and free of control characters.
        /// </summary>
        ValidName = NoEmptyString | NoWhitespacesOnly | NoControlCharacters
    }

    #endregion

    #region StringAutoCorrectionModes Enumeration

    [Flags]
    public enum StringAutoCorrectionModes
    {
        Undefined = 0x0000,

        RemoveLeadingAndTrailingWhitespaces = 0x0001,
        RemoveControlCharacters = 0x0002,
    }

    #endregion
}
