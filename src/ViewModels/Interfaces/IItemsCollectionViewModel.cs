/*
 * Declares the same four item commands as the collection content contract, but on the plain
 * IViewModel base without edit state.
 */
#region Using Directives

using System.Windows.Input;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IItemsCollectionViewModel

    public interface IItemsCollectionViewModel : IViewModel
    {
        ICommand AddItemCommand { get; }
        ICommand ShowItemCommand { get; }
        ICommand CopyItemCommand { get; }
        ICommand DeleteItemsCommand { get; }
    }

    #endregion
}
