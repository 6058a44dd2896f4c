using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// The host's part of the start: the container, the service locator and the services the
    /// modules resolve. The modules are started by <see cref="StartModules"/>.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Creates the container, makes it the service locator's and registers the host services.
        /// </summary>
        public static IUnityContainer ConfigureContainer()
        {
            var container = new UnityContainer();
            var serviceLocator = new UnityServiceLocator(container.Inner);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            var eventAggregator = new EventAggregator();
            container.RegisterInstance<IEventAggregator>(eventAggregator);
            container.RegisterInstance<ILoggerFacade>(new TraceLogger());
            container.RegisterInstance<IRegionManager>(new RegionManager(container));
            container.RegisterInstance<ILocalization>(new LocalizationService());
            container.RegisterInstance<IApplicationSettings>(new ApplicationSettings(eventAggregator));
            container.RegisterInstance<IEnabledEditState>(new EnabledEditState(eventAggregator));
            container.RegisterInstance<IBusyState>(new BusyState());
            container.RegisterInstance<IInteractionRequestProvider>(new InteractionRequestProvider());
            container.RegisterInstance<IFormularyEvalulator>(new FormularyEvalulator());

            return container;
        }

        /// <summary>
        /// Starts the modules in the order their dependencies ask: the data model with its data
        /// file first, then the workspace.
        /// </summary>
        public static void StartModules(string dataFilePath)
        {
            new ModuleDataModel.ModuleDataModel(dataFilePath).Initialize();
            new ModuleWorkspace.ModuleWorkspace().Initialize();
        }
    }
}
