using System.ComponentModel;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces
{
    /// <summary>
    /// Each text comes from a message number, with the German text as the fallback; the text is
    /// formatted only when arguments are passed.
    /// </summary>
    public interface ILocalization
    {
        string GetLocalizedMelradexMessage(int messageNumber, string defaultText, params object[] args);
    }

    /// <summary>
    /// The display length unit and its decimal places, and the unit system of the data.
    /// </summary>
    public interface IApplicationSettings
    {
        PhysicalUnit LengthUnit { get; }

        int LengthNumberOfDecimalPlaces { get; }

        UnitSystemType UnitSystemType { get; }
    }

    public interface IEnabledEditState
    {
        bool IsEditingEnabled { get; }
    }

    /// <summary>
    /// Shows the busy cursor; it resets itself once the application is idle again.
    /// </summary>
    public interface IBusyState
    {
        void SetBusy();
    }

    /// <summary>
    /// The modal dialogs of the host. Input dialogs return lengths and angles in system units.
    /// </summary>
    public interface IInteractionRequestProvider
    {
        bool Confirmation(string message, ConfirmationType type = ConfirmationType.Confirmation);

        void Notification(string message);

        /// <summary>
        /// False when the user cancels; otherwise save tells whether to save (true) or discard.
        /// </summary>
        bool DiscardOrSaveConfirmation(string message, out bool save, SaveConfirmationType type);

        bool TextInput(string title, string message, string label, out string text);

        bool LengthInput(string title, string message, string label, LengthRange range, out double systemValue);

        bool AngleInput(string title, string message, string label, AngleRange range, out double systemValue);
    }

    /// <summary>
    /// Formulas use "." as decimal point and the variables r (radius), s or t (thickness),
    /// w (inclusive angle in degrees) and o (offset). An empty error message means success.
    /// </summary>
    public interface IFormularyEvalulator
    {
        bool TryParse(string formula, out string errorMessage);

        bool TryEvalulate(string formula, double? radius, double? inclusiveAngle, double? thickness, double? offset, out double result, out string errorMessage);
    }

    public interface IUnsavedDataState
    {
        bool HasUnsavedData { get; }

        bool SaveUnsavedDataRequest();
    }

    public interface ISetError
    {
        void SetError(string propertyName, string errorMessage);
    }

    public interface INotifyErrorAndPropertyChanged : INotifyPropertyChanged, IDataErrorInfo
    {
    }

    public interface IIsCheckedBehavior : INotifyPropertyChanged
    {
        bool IsChecked { get; set; }
    }
}
