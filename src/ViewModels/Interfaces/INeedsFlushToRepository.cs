/*
 * Declares one method for view models that can push their state into a repository on request.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region INeedsFlushToRepository

    public interface INeedsFlushToRepository
    {
        void FlushToRepository();
    }

    #endregion
}
