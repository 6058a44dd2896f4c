/*
 * Code-behind for a WPF user control whose constructor only loads the paired XAML defining its
 * layout.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// ReportView
    /// </summary>
    public partial class ReportView : UserControl {

        public ReportView() {
            // InitializeComponent builds the visual tree; named elements are null before this
            // call.
            InitializeComponent();
        }
    }
}
