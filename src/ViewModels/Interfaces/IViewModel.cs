/*
 * Base view model contract: change notification through INotifyPropertyChanged plus clear and
 * refresh operations.
 */
#region Using Directives

using System.ComponentModel;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    #region IViewModel

    public interface IViewModel : INotifyPropertyChanged
    {
        void Clear();
        void Refresh();
    }

    #endregion
}
