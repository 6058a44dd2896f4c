/*
 * Gives a ribbon tab bindable access to the workspace view model's commands and content flags. The
 * workspace view model is looked up through the service locator the first time any property is
 * read, and its PropertyChanged event is subscribed once. Its content changes are then raised
 * again as changes of this model's HasContent and HasContentOrLastContent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels
{
    public class WorkspaceRibbonTabModel : BindableBase
    {
        /// <summary>
        /// Filled lazily by WorkspaceViewModel; while the locator returns null it stays null, and
        /// the lookup is repeated on the next access.
        /// </summary>
        private IWorkspaceViewModel workSpaceViewModel;

        public WorkspaceRibbonTabModel()
        {
            
        }

        public ICommand DeleteCommand
        {
            get
            {
                return WorkspaceViewModel.DeleteCommand;
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return WorkspaceViewModel.CopyCommand;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return WorkspaceViewModel.AddCommand;
            }
        }

        public ICommand LastContentCommand
        {
            get
            {
                return WorkspaceViewModel.LastContentCommand;
            }
        }

        public bool HasContent
        {
            get
            {
                return WorkspaceViewModel.HasContent;
            }
        }

        /// <summary>
        /// True when either workspace flag, HasContent or HasLastContent, is set.
        /// </summary>
        public bool HasContentOrLastContent
        {
            get
            {
                return WorkspaceViewModel.HasContent || WorkspaceViewModel.HasLastContent;
            }
        }

        private IWorkspaceViewModel WorkspaceViewModel
        {
            get
            {
                if (workSpaceViewModel == null)
                {
                    workSpaceViewModel = ServiceLocator.Current.GetInstance<IWorkspaceViewModel>();

                    if (workSpaceViewModel != null)
                    {
                        // Subscribed only when the instance is first stored, so the handler is
                        // attached once.
                        WorkspaceViewModel.PropertyChanged += OnWorkspaceViewModelPropertyChanged;
                    }
                }
                
                return workSpaceViewModel;
            }
        }

        /// <summary>
        /// Maps workspace property names to the flags that depend on them: a change of
        /// ContentViewModel or HasContent raises both flags, and a change of HasLastContent raises
        /// only the combined one. Other names are ignored.
        /// </summary>
        private void OnWorkspaceViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => WorkspaceViewModel.ContentViewModel), StringComparison.Ordinal))
            {
                OnPropertyChanged(() => HasContent);
                OnPropertyChanged(() => HasContentOrLastContent);
            }
            else if (e.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => WorkspaceViewModel.HasContent), StringComparison.Ordinal))
            {
                OnPropertyChanged(() => HasContent);
                OnPropertyChanged(() => HasContentOrLastContent);
            }
            else if (e.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => WorkspaceViewModel.HasLastContent), StringComparison.Ordinal))
            {
                OnPropertyChanged(() => HasContentOrLastContent);
            }
        }
    }
}
