/*
 * Code-behind for a WPF user control; construction only loads the paired XAML, which defines its
 * layout.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// FindResultsView
    /// </summary>
    public partial class FindResultsView : UserControl {

        public FindResultsView() {
            // Until InitializeComponent runs, any elements named in the XAML are still null.
            InitializeComponent();
        }
    }
}
