using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Shows the ribbon tabs of "RibbonRegion" and the view of "WorkSpaceRegion", and offers the
    /// host's controls the modules listen for: the edit switch, the length unit, the find box and,
    /// on closing, CloseEvent.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(RegionManager regionManager)
        {
            InitializeComponent();

            // The workspace view creates the workspace view model, which the ribbon tab looks up.
            WorkSpaceRegion.Content = regionManager.GetViews("WorkSpaceRegion")[0];

            foreach (var tab in regionManager.GetViews("RibbonRegion"))
            {
                RibbonRegion.Items.Add(tab);
            }
        }

        private void OnEditSwitched(object sender, RoutedEventArgs e)
        {
            ((EnabledEditState)ServiceLocator.Current.GetInstance<IEnabledEditState>()).IsEditingEnabled = EditSwitch.IsChecked == true;
        }

        private void OnLengthUnitChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInitialized)
            {
                ((ApplicationSettings)ServiceLocator.Current.GetInstance<IApplicationSettings>()).LengthUnit =
                    LengthUnit.SelectedIndex == 1 ? PhysicalUnit.Inch : PhysicalUnit.Millimeter;
            }
        }

        private void OnFind(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FindEvent>().Publish(FindText.Text);
        }

        /// <summary>
        /// A module that cannot leave its content cancels the close, and the window stays.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            var args = new CancelEventArgs();
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<CloseEvent>().Publish(args);
            e.Cancel = args.Cancel;
        }
    }
}
