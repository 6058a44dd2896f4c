/*
 * Combines the item, content and editable view model contracts into one interface for a single
 * item's content.
 */
#region Using Directives


#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IItemContentViewModel

    public interface IItemContentViewModel : IItemViewModel, IContentViewModel, IEditableViewModel
    {
        /// <summary>
        /// Settable, unlike the other flags, so it can change after creation.
        /// </summary>
        bool IsNew { get; set; }
    }

    #endregion
}
