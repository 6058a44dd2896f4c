/*
 * Code-behind for a WPF user control whose layout comes from its paired XAML, loaded in the
 * constructor.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// FormulaView
    /// </summary>
    public partial class FormulaView : UserControl {

        public FormulaView() {
            // InitializeComponent builds the tree; named XAML elements are null before it runs.
            InitializeComponent();
        }
    }
}
