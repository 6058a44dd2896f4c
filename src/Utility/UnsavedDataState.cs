/*
 * Reports and saves unsaved edits by asking the workspace view model, which is looked up from the
 * service locator on first use and cached after that.
 */
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    class UnsavedDataState : IUnsavedDataState
    {
        private IWorkspaceViewModel _WorkSpaceViewModel;

        private IWorkspaceViewModel WorkspaceViewModel
        {
            get { if (_WorkSpaceViewModel == null) _WorkSpaceViewModel = ServiceLocator.Current.GetInstance<IWorkspaceViewModel>(); return _WorkSpaceViewModel; }
        }

        public bool HasUnsavedData
        {
            get 
            {
                // This is false when the workspace has no content, and ContentViewModel is read
                // only when content exists.
                return WorkspaceViewModel.HasContent && WorkspaceViewModel.ContentViewModel.IsModified;
            }
        }

        public bool SaveUnsavedDataRequest()
        {
            return WorkspaceViewModel.SaveModifiedData();
        }
    }
}
