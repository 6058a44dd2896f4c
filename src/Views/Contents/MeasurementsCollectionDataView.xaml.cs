using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// MeasurementsCollectionDataView
    /// </summary>
    public partial class MeasurementsCollectionDataView : UserControl {

        public MeasurementsCollectionDataView() {
            // Loads the XAML; MeasurementsGrid and its columns stay null until then.
            InitializeComponent();
        }
    }
}
