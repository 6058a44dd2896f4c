/*
 * Code-behind for a WPF user control with no logic beyond loading the paired XAML that holds its
 * layout.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// MachineBendingView
    /// </summary>
    public partial class MachineBendingView : UserControl {

        public MachineBendingView() {
            // InitializeComponent creates the XAML tree, so named elements are usable only
            // afterwards.
            InitializeComponent();
        }
    }
}
