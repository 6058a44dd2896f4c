/*
 * Code-behind for a WPF user control that only loads its paired XAML, where all content is
 * declared.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// ToolGroupBendingView
    /// </summary>
    public partial class ToolGroupBendingView : UserControl {

        public ToolGroupBendingView() {
            // InitializeComponent must run first, since elements named in the XAML stay null until
            // it does.
            InitializeComponent();
        }
    }
}
