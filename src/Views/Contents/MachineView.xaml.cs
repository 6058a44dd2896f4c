/*
 * Code-behind for a WPF user control; its layout lives in the paired XAML, which the constructor
 * loads.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// MachineView
    /// </summary>
    public partial class MachineView : UserControl {

        public MachineView() {
            // Named XAML elements remain null until InitializeComponent has built the tree.
            InitializeComponent();
        }
    }
}
