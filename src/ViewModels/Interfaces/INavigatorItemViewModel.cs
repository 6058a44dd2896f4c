/*
 * Declares a navigator node that also offers show and add commands, extending the level-only node
 * contract.
 */
#region Using Directives

using System.Windows.Input;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region INavigatorItemViewModel

    public interface INavigatorItemViewModel : INavigatorNodeViewModel
    {
        ICommand ShowCommand { get; }
        ICommand AddCommand { get; }
    }

    #endregion
}
