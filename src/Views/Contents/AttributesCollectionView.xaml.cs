/*
 * Code-behind for a WPF user control; its only step is loading the markup that goes with it, so
 * all layout is defined there.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// AttributesCollectionView
    /// </summary>
    public partial class AttributesCollectionView : UserControl {

        public AttributesCollectionView() {
            // InitializeComponent builds the visual tree from the XAML, so any named elements are
            // null before this call.
            InitializeComponent();
        }
    }
}
