/*
 * Declares the content view model for a collection of items, pairing four item commands with the
 * modified and error state from IEditableViewModel.
 */
#region Using Directives

using System.Windows.Input;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IItemsCollectionContentViewModel

    public interface IItemsCollectionContentViewModel : IContentViewModel, IEditableViewModel
    {
        ICommand AddItemCommand { get; }
        ICommand ShowItemCommand { get; }
        ICommand CopyItemCommand { get; }
        ICommand DeleteItemsCommand { get; }
    }

    #endregion
}
