/*
 * Code-behind for a WPF user control that adds no logic beyond loading the XAML paired with it.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents {

    /// <summary>
    /// DefaultToolPairView
    /// </summary>
    public partial class DefaultToolPairView : UserControl {

        public DefaultToolPairView() {
            // InitializeComponent must run before any named XAML element is used, since until then
            // those fields are null.
            InitializeComponent();
        }
    }
}
