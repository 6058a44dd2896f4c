/*
 * Navigator container that groups the tool entries; the name constructor chains to the empty one
 * and then sets the inherited Name.
 */
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    public class ToolsContainerViewModel : NavigatorContainerViewModel
    {
        public ToolsContainerViewModel()
        { 
        }
        public ToolsContainerViewModel(string name)
            : this()
        {
            Name = name;
        }
    }
}
