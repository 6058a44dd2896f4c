using System.Windows;
using System.Windows.Controls;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views
{
    public partial class WorkspaceView : UserControl
    {
        public WorkspaceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The NavigatorView declared in XAML uses its parameterless constructor; its DataContext is
        /// bound to this view model's NavigatorContent.
        /// </summary>
        public WorkspaceView(WorkspaceViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }

        private void NavigatorContent_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
