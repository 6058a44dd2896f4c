/*
 * Code-behind for the navigator control, which can be built bare, as XAML does, or with a
 * NavigatorViewModel that then becomes its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views
{
    public partial class NavigatorView : UserControl
    {
        public NavigatorView()
        {
            InitializeComponent();
        }

        public NavigatorView(NavigatorViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }
    }
}
