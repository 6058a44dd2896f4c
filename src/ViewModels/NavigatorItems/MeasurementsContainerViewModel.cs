/*
 * Navigator container that groups the measured-value entries; the name constructor only sets the
 * inherited Name, and the caller adds the children through AddChild.
 */
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    public class MeasurementsContainerViewModel : NavigatorContainerViewModel
    {
        public MeasurementsContainerViewModel()
        { 
        }

        public MeasurementsContainerViewModel(string name)
        {
            Name = name;
        }
    }
}
