/*
 * Declares a view model bound to one sheet metal data item, with delete and copy commands and a
 * flag for whether it holds an item.
 */
#region Using Directives

using System.Windows.Input;

using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IItemViewModel

    public interface IItemViewModel : IViewModel
    {
        #region Commands

        // Data functions
        ICommand DeleteCommand { get; }
        ICommand CopyCommand { get; }

        #endregion

        bool HasItem { get; }
        /// <summary>
        /// Takes an ISheetMetalData to compare against the item the view model holds.
        /// </summary>
        bool IsItem(ISheetMetalData item);
    }

    #endregion
}
