/*
 * Contract for editable content view models that adds change notification, per-property validation
 * errors, a title, and content and read-only flags.
 */
using System.ComponentModel;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces
{
    public interface IContentViewModel : IViewModel, INotifyPropertyChanged, IEditableViewModel, IDataErrorInfo
    {
        string Title { get; }
        bool HasContent { get; }
        bool IsReadOnlyContent { get; }
    }
}
