using System.Windows.Controls;
using System.Windows.Data;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// MachineBendingShorteningTableDataView
    /// </summary>
    public partial class MachineBendingShorteningTableDataView : UserControl {

        public MachineBendingShorteningTableDataView() {
            InitializeComponent();
        }

        /// <summary>
        /// Column names containing a dot cannot be used as a plain binding path,
        /// so such columns are bound through the row indexer instead.
        /// </summary>
        private void dataGridShorteningDataTableEventHandler(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            // Names without a dot keep the column the grid generated.
            if (e.PropertyName.IndexOf('.') > -1) {
                // A name like "T.1" becomes path "[T.1]", read as one key rather than two nested
                // properties.
                e.Column = new DataGridTextColumn {
                    Header = e.PropertyName,
                    Binding = new Binding("[" + e.PropertyName + "]")
                };
            }
        }
    }
}
