/*
 * A navigator container for debug entries, whose second constructor also sets its Name.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    using BaseClasses;

    public class DebugsContainerViewModel : NavigatorContainerViewModel
    {
        // --- Constructor(s) ---
        public DebugsContainerViewModel()
        {
        }

        public DebugsContainerViewModel(string name)
            : this()
        {
            Name = name;
        }
    }
}
