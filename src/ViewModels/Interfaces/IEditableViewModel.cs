/*
 * Declares an editable view model contract that adds modified and error flags to IDataErrorInfo
 * error reporting.
 */
#region Using Directives

using System.ComponentModel;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IEditableViewModel

    public interface IEditableViewModel : IDataErrorInfo
    {
        bool IsModified { get; }
        bool HasError { get; }
    }

    #endregion
}
