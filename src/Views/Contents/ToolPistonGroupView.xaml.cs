/*
 * Code-behind for a XAML group user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views.Contents
{
    public partial class ToolPistonGroupView : UserControl
    {
        public ToolPistonGroupView()
        {
            InitializeComponent();
        }
    }
}
