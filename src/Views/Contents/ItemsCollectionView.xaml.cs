/*
 * Code-behind for a WPF user control; the constructor only loads the paired XAML that defines its
 * content.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// ItemsCollectionView
    /// </summary>
    public partial class ItemsCollectionView : UserControl {

        public ItemsCollectionView() {
            // Any element named in the XAML stays null until InitializeComponent has run.
            InitializeComponent();
        }
    }
}
