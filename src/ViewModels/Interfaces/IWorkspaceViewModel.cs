/*
 * Declares the workspace view model, which holds the current content view model and reports
 * whether current and last content exist. It also exposes item and navigation commands and a save
 * operation for modified data.
 */
#region Using Directives

using System.ComponentModel;
using System.Windows.Input;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IWorkspaceViewModel

    public interface IWorkspaceViewModel : INotifyPropertyChanged
    {
        #region Properties

        IContentViewModel ContentViewModel { get; }

        bool HasContent { get; }
        bool HasLastContent { get; }
        #endregion

        #region Functions

        bool SaveModifiedData();

        #endregion

        #region Commands

        ICommand DeleteCommand { get; }
        ICommand CopyCommand { get; }
        ICommand AddCommand { get; }
        ICommand ShowCommand { get; }
        /// <summary>
        /// Its name matches HasLastContent, the flag for whether last content exists.
        /// </summary>
        ICommand LastContentCommand { get; }

        #endregion
    }

    #endregion
}
