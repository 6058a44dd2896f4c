using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel
{
    /// <summary>
    /// Holds the data of the editor: one repository for one data file, registered as IRepository
    /// "LocalContext". It must be initialized before ModuleWorkspace.
    /// </summary>
    [Module(ModuleName = "ModuleDataModel")]
    public class ModuleDataModel : IModule
    {
        private readonly string dataFilePath;

        public ModuleDataModel(string dataFilePath)
        {
            this.dataFilePath = dataFilePath;
        }

        public void Initialize()
        {
            var repository = new Repository(dataFilePath);

            // The workspace resolves the repository only by this name.
            ServiceLocator.Current.GetInstance<IUnityContainer>().RegisterInstance(typeof(IRepository), "LocalContext", repository);
        }
    }
}
