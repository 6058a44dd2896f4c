/*
 * Contract for collection item view models that expose a show command.
 */
using System.Windows.Input;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    public interface ICollectionItemViewModel
    {
        ICommand ShowCommand { get; }
    }
}
