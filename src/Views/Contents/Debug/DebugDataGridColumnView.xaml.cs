/*
 * Code-behind for a debug WPF user control; the constructor only loads its paired XAML, which
 * supplies all content.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents.Debug {

    /// <summary>
    /// DebugDataGridColumnView
    /// </summary>
    public partial class DebugDataGridColumnView : UserControl {

        public DebugDataGridColumnView() {
            // Named elements from the XAML exist only after InitializeComponent has built the
            // tree.
            InitializeComponent();
        }
    }
}
