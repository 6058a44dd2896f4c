/*
 * Builds the fixed navigation tree shown in the workspace and exposes it as an observable list of
 * nodes. The constructor fills the list once. Each leaf is a NavigatorItemNodeViewModel that pairs
 * a label with the item handling its data type. Related leaves are grouped under container view
 * models, and each container is added to the list only after its children. Every label outside the
 * debug group is looked up through Localization with a message number and a German text.
 */
using System.Collections.ObjectModel;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels
{
    public class NavigatorViewModel : ViewModelBase
    {
        /// <summary>
        /// The field is readonly, so the list instance the view binds to stays the same; only its
        /// contents change, and ObservableCollection reports each addition.
        /// </summary>
        private readonly ObservableCollection<INavigatorNodeViewModel> items = new ObservableCollection<INavigatorNodeViewModel>();
        
        public NavigatorViewModel()
        {
            // Runs in the constructor, so Items is complete before any view can bind to it.
            LoadNavigationData();
        }

        #region Properties

        public ObservableCollection<INavigatorNodeViewModel> Items
        {
            get { return items; }
        }

        #endregion

        private void LoadNavigationData()
        {
            // The top-level order is the order of the Add calls: materials, sheets, the tools
            // group, machines, the measurements group, the formulas group and the debug group,
            // seven entries in all.
            Items.Add(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60594, "Werkstoffe"),  new NavigatorItemViewModel<IMaterial>()));
            Items.Add(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60595, "Bleche"),      new NavigatorItemViewModel<ISheet>()));
            // The tools group gets its five children before it is added: upper tools, lower tools,
            // their two group types and the default tool pairs.
            var toolsContainer = new ToolsContainerViewModel(Localization.GetLocalizedMelradexMessage(60596, "Werkzeuge"));
            toolsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60597, "Oberwerkzeuge"), new NavigatorItemViewModel<IToolPiston>()));
            toolsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60598, "Unterwerkzeuge"), new NavigatorItemViewModel<IToolDie>()));
            toolsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60599, "Oberwerkzeuggruppen"), new NavigatorItemViewModel<IToolPistonGroup>()));
            toolsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60600, "Unterwerkzeuggruppen"), new NavigatorItemViewModel<IToolDieGroup>()));
            toolsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60601, "Vorzugswerkzeuge"), new NavigatorItemViewModel<IDefaultToolPair>()));
            Items.Add(toolsContainer);
            Items.Add(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60602, "Maschinen"),    new NavigatorItemViewModel<IMachine>()));
            // Measured values are split by what they refer to, tool groups or machines, and each
            // is handled by a generic item for its bending interface.
            var measurementsContainer = new MeasurementsContainerViewModel(Localization.GetLocalizedMelradexMessage(60603, "Messwerte"));
            measurementsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60604, "Werkzeugbezogen"),  new NavigatorItemViewModel<IToolGroupBending>()));
            measurementsContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60605, "Maschinenbezogen"),  new NavigatorItemViewModel<IMachineBending>()));
            Items.Add(measurementsContainer);
            // Formula leaves use dedicated view models instead of the generic
            // NavigatorItemViewModel, one each for materials, machines and tool groups.
            var formulariesContainer = new FormulariesContainerViewModel(Localization.GetLocalizedMelradexMessage(60606, "Formeln"));
            formulariesContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60607, "für Werkstoffe"), new FormulariesMaterialViewModel()));
            formulariesContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60608, "für Maschinen"), new FormulariesMachineViewModel()));
            formulariesContainer.AddChild(new NavigatorItemNodeViewModel(Localization.GetLocalizedMelradexMessage(60609, "für Werkzeuge"),  new FormulariesToolGroupViewModel()));
            Items.Add(formulariesContainer);
            // The debug group and its entries carry fixed, unlocalized names; each entry wraps a
            // DebugShowContentViewModel that is told which content to show.
            var debugsContainer = new DebugsContainerViewModel("Debug");
            debugsContainer.AddChild(new NavigatorItemNodeViewModel("DataGrid-Spaltentest", new DebugShowContentViewModel(DebugShowContent.ReportViewer)));
            debugsContainer.AddChild(new NavigatorItemNodeViewModel("Persistenztest", new DebugShowContentViewModel(DebugShowContent.PersistenceTest)));
            Items.Add(debugsContainer);
        }
    }
}
