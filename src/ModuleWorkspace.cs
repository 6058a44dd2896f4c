/*
 * Prism module that, when initialized, registers a shared unsaved-data state in Unity, places the
 * workspace view in the workspace region and adds a workspace ribbon tab to the ribbon region. The
 * dependency attribute makes Prism initialize the data-model module first.
 */
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Views;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace
{
    [ModuleDependency("ModuleDataModel")]
    [Module(ModuleName = "ModuleWorkspace")]
    public class ModuleWorkspace : IModule
    {
        public ModuleWorkspace()
        {
        }

        public void Initialize()
        {
            ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();

            logger.Log("Module Workspace initializing", Category.Debug, Priority.None);

            IUnityContainer container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            // One instance is registered, so every resolve of IUnsavedDataState in the container
            // returns this same object.
            container.RegisterInstance<IUnsavedDataState>(new UnsavedDataState());

            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();

            regionManager
                .RegisterViewWithRegion("WorkSpaceRegion", typeof(WorkspaceView));

            container.RegisterType<object, WorkspaceRibbonTab>("WorkspaceRibbonTab");

            // The tab is resolved through Unity, so the container can inject a
            // WorkspaceRibbonTabModel through its constructor that takes one.
            regionManager.AddToRegion("RibbonRegion", container.Resolve<WorkspaceRibbonTab>());

            logger.Log("Module Workspace initialized", Category.Debug, Priority.None);
        }
    }
}
