using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// ProductionRadiiCollectionDataView
    /// </summary>
    public partial class ProductionRadiiCollectionDataView : UserControl {

        public ProductionRadiiCollectionDataView() {
            // Loads the XAML; ProductionRadiiGrid and RadiusColumn stay null until then.
            InitializeComponent();
        }
    }
}
