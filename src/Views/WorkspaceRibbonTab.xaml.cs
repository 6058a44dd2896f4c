/*
 * Code-behind for a ribbon tab that takes an optional WorkspaceRibbonTabModel as its DataContext.
 */
using Microsoft.Practices.Prism.Regions;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;
using System.Windows.Controls.Ribbon;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views
{
    public partial class WorkspaceRibbonTab : RibbonTab, IRegionMemberLifetime
    {
        public WorkspaceRibbonTab()
        {
            InitializeComponent();
        }

        public WorkspaceRibbonTab(WorkspaceRibbonTabModel tabModel)
            : this()
        {
            this.DataContext = tabModel;
        }

        /// <summary>
        /// Returning false makes Prism remove the tab from its region when the tab is deactivated.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }
    }
}
