/*
 * Declares a navigator node whose only member is a settable nesting level.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region INavigatorNodeViewModel

    public interface INavigatorNodeViewModel
    {
        int Level { get; set; }
    }

    #endregion
}
