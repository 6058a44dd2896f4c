using System.Globalization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure
{
    /// <summary>
    /// The texts of the editor. There are no translation tables: the German text is returned as
    /// given, and formatted only when arguments are passed.
    /// </summary>
    public static class Localization
    {
        public static string GetLocalizedMelradexMessage(int messageNumber, string defaultText, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return defaultText;
            }

            return string.Format(CultureInfo.CurrentCulture, defaultText, args);
        }
    }

    /// <summary>
    /// The localization service; hands on to <see cref="Localization"/>.
    /// </summary>
    public class LocalizationService : ILocalization
    {
        public string GetLocalizedMelradexMessage(int messageNumber, string defaultText, params object[] args)
        {
            return Localization.GetLocalizedMelradexMessage(messageNumber, defaultText, args);
        }
    }
}
