/*
 * Navigator container that groups the formula entries; the name constructor only sets the
 * inherited Name, and the caller adds the children through AddChild.
 */
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    public class FormulariesContainerViewModel : NavigatorContainerViewModel
    {
        public FormulariesContainerViewModel()
        { 
        }

        public FormulariesContainerViewModel(string name)
        {
            Name = name;
        }
    }
}
