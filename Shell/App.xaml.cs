/*
 * Works out the data file path, creates its folder if it does not exist, then builds the container
 * and starts the modules. The main window comes last, because its constructor reads the views the
 * modules put into the regions.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Starts the editor. The data file is the first command-line argument, else
    /// %LOCALAPPDATA%\SheetMetalDataEditor\SheetMetalData.xml.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // A relative first argument is made absolute against the current working directory.
            // Any further arguments are ignored.
            var dataFilePath = e.Args.Length > 0
                ? Path.GetFullPath(e.Args[0])
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SheetMetalDataEditor", "SheetMetalData.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(dataFilePath));

            Bootstrapper.ConfigureContainer();
            Bootstrapper.StartModules(dataFilePath);

            MainWindow = new MainWindow((RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>());
            MainWindow.Show();
        }
    }
}
