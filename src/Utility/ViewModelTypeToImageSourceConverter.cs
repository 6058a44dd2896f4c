/*
 * Turns a view model's Type into a pack URI of its icon in the executing assembly's Images folder.
 * The static imageMap pairs each known collection, navigator item, formulary, container and report
 * view model type with a large and a small file name. The converter parameter "Small" selects the
 * second name, and any other or missing parameter selects the first. Types absent from the map
 * give null, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    [ValueConversion(typeof(Type), typeof(Uri))]
    public class ViewModelTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// The constructor overwrites this initial value with a URI built from the executing
        /// assembly's short name.
        /// </summary>
        private string imageFolder = "pack://application:,,,/Melradex.SheetMetal.DataEditor.ModuleWorkspace;Component/Images";

        public ViewModelTypeToImageSourceConverter()
        {
            // The folder becomes the pack application root followed by the short name,
            // ";Component" and "/Images".
            var shortName = Assembly.GetExecutingAssembly().GetName().Name;
            imageFolder = "pack://application:,,,/" + shortName + ";Component/Images";
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-Type value, including null, throws instead of producing a fallback image.
            var viewModelType = value as Type;
            if (viewModelType == null)
                throw new InvalidOperationException("The target must be a Type");

            // The kind is always absolute, since the pack URI built below carries its own scheme.
            UriKind sourceUriKind = UriKind.Absolute;
            bool isLargeImage = true;
            var subParameter = parameter as string;
            // The match is exact and case-sensitive: "Small" picks the small file, while "small",
            // "Large" or any other text picks the large one.
            if (!string.IsNullOrEmpty(subParameter))
            {
                if (subParameter == "Small")
                {
                    isLargeImage = false;
                }
                else
                {
                    isLargeImage = true;
                }
            }

            Uri result = null;
            Tuple<string, string> images = null;
             // Lookup is by exact type, so a derived view model or a NavigatorItemViewModel with
             // an unlisted type argument finds no entry and yields null.
             if (imageMap.TryGetValue(viewModelType, out images))
            {
                // Path.Combine inserts the platform directory separator between folder and file
                // name. For example, SheetsCollectionViewModel with parameter "Small" takes the
                // file name Sheets_Small.png.
                result = new Uri(Path.Combine(imageFolder, isLargeImage ? images.Item1 : images.Item2), sourceUriKind);
            }
            
            return result;
        }

        /// <summary>
        /// Conversion back always throws, so bindings that use this converter can only read from
        /// the view model.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Item1 is the large file and Item2 the small one. Related view models share files, so
        /// MaterialsCollectionViewModel and NavigatorItemViewModel&lt;IMaterial&gt; both use the
        /// Materials images. The two report entries list the large file twice, so a "Small" request
        /// for them still returns the large image. A duplicate type key would throw while this
        /// static field initialises, which would break the converter's first use.
        /// </summary>
        private static Dictionary<Type, Tuple<string, string>> imageMap =
        new Dictionary<Type, Tuple<string, string>>
            {
                {typeof (MaterialsCollectionViewModel), new Tuple<string, string>("Materials_Large.png", "Materials_Small.png")},
                {typeof (SheetsCollectionViewModel), new Tuple<string, string>("Sheets_Large.png", "Sheets_Small.png")},
                {typeof (ToolDiesCollectionViewModel), new Tuple<string, string>("ToolDies_Large.png", "ToolDies_Small.png")},
                {typeof (ToolPistonsCollectionViewModel), new Tuple<string, string>("ToolPistons_Large.png", "ToolPistons_Small.png")},
                {typeof (ToolDieGroupsCollectionViewModel), new Tuple<string, string>("ToolDieGroups_Large.png", "ToolDieGroups_Small.png")},
                {typeof (ToolPistonGroupsCollectionViewModel), new Tuple<string, string>("ToolPistonGroups_Large.png", "ToolPistonGroups_Small.png")},
                {typeof (DefaultToolPairsCollectionViewModel), new Tuple<string, string>("DefaultToolPairs_Large.png", "DefaultToolPairs_Small.png")},
                {typeof (MachinesCollectionViewModel), new Tuple<string, string>("Machines_Large.png", "Machines_Small.png")},
                {typeof (ToolGroupBendingsCollectionViewModel), new Tuple<string, string>("MeasurementsToolGroup_Large.png", "MeasurementsToolGroup_Small.png")},
                {typeof (MachineBendingsCollectionViewModel), new Tuple<string, string>("MeasurementsMachine_Large.png", "MeasurementsMachine_Small.png")},
                {typeof (MachineFormulariesCollectionViewModel), new Tuple<string, string>("FormulasMachine_Large.png", "FormulasMachine_Small.png")},
                {typeof (MaterialFormulariesCollectionViewModel), new Tuple<string, string>("FormulasMaterial_Large.png", "FormulasMaterial_Small.png")},
                {typeof (ToolGroupFormulariesCollectionViewModel), new Tuple<string, string>("FormulasToolGroup_Large.png", "FormulasToolGroup_Small.png")},


                {typeof (NavigatorItemViewModel<IMaterial>), new Tuple<string, string>("Materials_Large.png", "Materials_Small.png")},
                {typeof (NavigatorItemViewModel<ISheet>), new Tuple<string, string>("Sheets_Large.png", "Sheets_Small.png")},
                {typeof (NavigatorItemViewModel<IMachine>), new Tuple<string, string>("Machines_Large.png", "Machines_Small.png")},
                {typeof (NavigatorItemViewModel<IToolPiston>), new Tuple<string, string>("ToolPistons_Large.png", "ToolPistons_Small.png")},
                {typeof (NavigatorItemViewModel<IToolDie>), new Tuple<string, string>("ToolDies_Large.png", "ToolDies_Small.png")},
                {typeof (NavigatorItemViewModel<IToolPistonGroup>), new Tuple<string, string>("ToolPistonGroups_Large.png", "ToolPistonGroups_Small.png")},
                {typeof (NavigatorItemViewModel<IToolDieGroup>), new Tuple<string, string>("ToolDieGroups_Large.png", "ToolDieGroups_Small.png")},
	            {typeof (NavigatorItemViewModel<IToolList>), new Tuple<string, string>("ToolLists_Large.png", "ToolLists_Small.png")},
                {typeof (NavigatorItemViewModel<IDefaultToolPair>), new Tuple<string, string>("DefaultToolPairs_Large.png", "DefaultToolPairs_Small.png")},
                {typeof (NavigatorItemViewModel<IToolGroupBending>), new Tuple<string, string>("MeasurementsToolGroup_Large.png", "MeasurementsToolGroup_Small.png")},
                {typeof (NavigatorItemViewModel<IMachineBending>), new Tuple<string, string>("MeasurementsMachine_Large.png", "MeasurementsMachine_Small.png")},

                {typeof (FormulariesMaterialViewModel), new Tuple<string, string>("FormulasMaterial_Large.png", "FormulasMaterial_Small.png")},
                {typeof (FormulariesMachineViewModel), new Tuple<string, string>("FormulasMachine_Large.png", "FormulasMachine_Small.png")},
                {typeof (FormulariesToolGroupViewModel), new Tuple<string, string>("FormulasToolGroup_Large.png", "FormulasToolGroup_Small.png")},


                {typeof (ToolsContainerViewModel), new Tuple<string, string>("Tools_Large.png", "Tools_Small.png")},
                {typeof (FormulariesContainerViewModel), new Tuple<string, string>("Formulas_Large.png", "Formulas_Small.png")},
                {typeof (MeasurementsContainerViewModel), new Tuple<string, string>("Measurements_Large.png", "Measurements_Small.png")},

                {typeof (ReportContentViewModel), new Tuple<string, string>("Report_Large.png", "Report_Large.png")},
                {typeof (ImportReportContentViewModel), new Tuple<string, string>("ImportReport_Large.png", "ImportReport_Large.png")},
                {typeof (DebugsContainerViewModel), new Tuple<string, string>("Debug_Large.png", "Debug_Small.png")},
                {typeof (DebugShowContentViewModel), new Tuple<string, string>("Debug_Large.png", "Debug_Small.png")}
            };
    }
}
