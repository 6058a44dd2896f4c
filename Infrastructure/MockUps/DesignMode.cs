using System.ComponentModel;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.PubSubEvents;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps
{
    /// <summary>
    /// Tells whether the code runs in a visual designer, where the service locator is not set up,
    /// and gives the services the designer uses instead. There is no repository or logger at
    /// design time.
    /// </summary>
    public static class DesignMode
    {
        private static readonly IEventAggregator eventAggregator = new EventAggregator();

        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        public static ILocalization Localization { get; } = new LocalizationService();

        public static IRepository Repository
        {
            get { return null; }
        }

        public static IEventAggregator EventAggregator
        {
            get { return eventAggregator; }
        }

        public static ILoggerFacade Logger
        {
            get { return null; }
        }

        public static IApplicationSettings ApplicationSettings { get; } = new ApplicationSettings(eventAggregator);
    }
}
