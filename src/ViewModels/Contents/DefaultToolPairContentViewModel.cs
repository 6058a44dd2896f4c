using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>
    /// ViewModel of the content for manipulating/viewing a default tool pair
    /// </summary>
    public class DefaultToolPairContentViewModel : ItemContentViewModel<IDefaultToolPair>
    {
        #region Fields

        /// <summary>
        /// Property changed event handler for selection property viewmodels
        /// </summary>
        private readonly PropertyChangedEventHandler selectionPropertyChangedHandler;

        /// <summary>
        /// Delegate command for show sheet action
        /// </summary>
        private DelegateCommand showSheetCommand;

        /// <summary>
        /// Delegate command for show tool piston action
        /// </summary>
        private DelegateCommand showToolPistonCommand;

        /// <summary>
        /// Delegate command for show tool die action
        /// </summary>
        private DelegateCommand showToolDieCommand;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        public DefaultToolPairContentViewModel()
        {
            // The three selection viewmodels are created once here and live as long as this
            // content; later methods only detach, clear or refresh them, never replace them.
            this.SheetSelectionViewModel = new SheetSelectionPropertyViewModel();
            this.ToolPistonSelectionViewModel = new DefaultToolSelectionPropertyViewModel();
            this.ToolDieSelectionViewModel = new DefaultToolSelectionPropertyViewModel();

            DataErrorInfoBehavior.Add<SheetSelectionPropertyViewModel>(this.SheetSelectionViewModel, () => this.SheetSelectionViewModel);
            DataErrorInfoBehavior.Add<DefaultToolSelectionPropertyViewModel>(this.ToolPistonSelectionViewModel, () => this.ToolPistonSelectionViewModel);
            DataErrorInfoBehavior.Add<DefaultToolSelectionPropertyViewModel>(this.ToolDieSelectionViewModel, () => this.ToolDieSelectionViewModel);
            DataErrorInfoBehavior.Add(() => this.HasError);

            // The handler is stored in a field so the same delegate instance can be detached in
            // Clear and OnSetPropertiesFromItem and attached again afterwards.
            this.selectionPropertyChangedHandler = OnCheckSelectionPropertyViewModels;

            this.SheetSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
            this.ToolPistonSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
            this.ToolDieSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
        }

        #endregion

        /// <summary>
        /// Title of the content
        /// </summary>
        public override string Title
        {
            get { return Localization.GetLocalizedMelradexMessage(60620, "Vorzugswerkzeug", new object[0]); }
        }

        /// <summary>
        /// ViewModel of selectable sheets
        /// </summary>
        public virtual SheetSelectionPropertyViewModel SheetSelectionViewModel { get; private set; }

        /// <summary>
        /// ViewModel of selectable tool pistons
        /// </summary>
        public virtual DefaultToolSelectionPropertyViewModel ToolPistonSelectionViewModel { get; private set; }

        /// <summary>
        /// ViewModel of selectable tool dies
        /// </summary>
        public virtual DefaultToolSelectionPropertyViewModel ToolDieSelectionViewModel { get; private set; }

        /// <summary>
        /// Command for show sheet action
        /// </summary>
        public ICommand ShowSheetCommand
        {
            get
            {
                if (this.showSheetCommand == null)
                {
                    this.showSheetCommand = new DelegateCommand(this.ShowSheetAction, this.CanShowSheetAction);
                }
                return this.showSheetCommand;
            }
        }

        /// <summary>
        /// Command for show tool piston action
        /// </summary>
        public ICommand ShowToolPistonCommand
        {
            get
            {
                if (this.showToolPistonCommand == null)
                {
                    this.showToolPistonCommand = new DelegateCommand(this.ShowToolPistonAction, this.CanShowToolPistonAction);
                }
                return this.showToolPistonCommand;
            }
        }

        /// <summary>
        /// Command for show tool die action
        /// </summary>
        public ICommand ShowToolDieCommand
        {
            get
            {
                if (this.showToolDieCommand == null)
                {
                    this.showToolDieCommand = new DelegateCommand(this.ShowToolDieAction, this.CanShowToolDieAction);
                }
                return this.showToolDieCommand;
            }
        }

        /// <summary>
        /// Clears the viewmodels
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            // Detached before the selection viewmodels are cleared so their clearing does not run
            // the checks against an item that is being released.
            this.SheetSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
            this.ToolPistonSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
            this.ToolDieSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;

            this.SheetSelectionViewModel.Clear();
            this.ToolDieSelectionViewModel.Clear();
            this.ToolPistonSelectionViewModel.Clear();
        }

        /// <summary>
        /// Refresh data in selection viewmodels
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            this.SheetSelectionViewModel.Refresh();
            this.ToolDieSelectionViewModel.Refresh();
            this.ToolPistonSelectionViewModel.Refresh();
        }

        /// <summary>
        /// Sets item for a new default tool pair
        /// </summary>
        public void SetNewItem()
        {
            // The new pair starts with no machine, sheet, upper tool or lower tool and is added to
            // the repository before it is shown.
            var toolPair = this.Repository.CreateDefaultToolPair(null, null, null);

            this.Repository.Add(toolPair);
            this.SetNewItem(toolPair);
        }

        /// <summary>
        /// Sets item for a new default tool pair from command
        /// </summary>
        /// <param name="machine">Machine for new default tool pair</param>
        /// <param name="sheet">Sheet for new default tool pair</param>
        /// <param name="toolPiston">Tool piston for new default tool pair</param>
        /// <param name="toolDie">Tool die for new default tool pair</param>
        public void SetNewItem(IMachine machine, ISheet sheet, IToolPiston toolPiston, IToolDie toolDie)
        {
            // The item is created and shown first with empty fields, and the values are assigned
            // afterwards, so OnItemPropertyChanged runs for each of them.
            this.SetNewItem();
            this.Item.Machine = machine;
            this.Item.Sheet = sheet;
            this.Item.ToolPiston = toolPiston;
            this.Item.ToolDie = toolDie;

        }

        /// <summary>
        /// Sets item for a new default tool pair based on an existing one
        /// </summary>
        /// <param name="item">Item as copy base</param>
        public void SetNewItemCopy(IDefaultToolPair item)
        {
            // The copy, not the original, is added to the repository and edited.
            var newItem = item.Copy();

            this.Repository.Add(newItem);
            this.SetNewItem(newItem);
        }

        /// <summary>
        /// Sets item to manipulate
        /// </summary>
        /// <param name="item">The item that holds the data for the viewmodel</param>
        public override void SetItem(IDefaultToolPair item)
        {
            base.SetItem(item);
        }

        /// <summary>
        /// Called if editing enabled changed
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();

            // These fields are only created when the command properties are first read; a
            // command not read yet has no binding to notify.
            this.showSheetCommand?.RaiseCanExecuteChanged();
            this.showToolPistonCommand?.RaiseCanExecuteChanged();
            this.showToolDieCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Updates the item property
        /// </summary>
        protected override void OnSetPropertiesFromItem()
        {
            // Without an item nothing is rebound, and the handlers keep whatever subscription
            // state they had.
            if (this.HasItem) 
            {
                // Handlers are detached while the selections are rebound, so setting the new item
                // and sources does not trigger filter updates or the sheet and measurement checks
                // halfway through.
                this.SheetSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
                this.ToolPistonSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
                this.ToolDieSelectionViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;

                // Errors left over from the previous item are reset before the checks below may
                // set new ones.
                DataErrorInfoBehavior.SetError(() => this.SheetSelectionViewModel, String.Empty);
                DataErrorInfoBehavior.SetError(() => this.ToolPistonSelectionViewModel,String.Empty);
                DataErrorInfoBehavior.SetError(() => this.ToolDieSelectionViewModel, String.Empty);
                DataErrorInfoBehavior.SetError(() => this.HasError, String.Empty);

                this.SheetSelectionViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.Sheet));
                // The sheet viewmodel is bound first because both tool viewmodels receive it as
                // their filter source in the calls below.
                this.SheetSelectionViewModel.SetSheetsSource(this.Repository.GetSheets());

                this.ToolPistonSelectionViewModel.SetProperty(this.Item,
                                                              PropertySupport.ExtractPropertyName(() => this.Item.ToolPiston));
                this.ToolPistonSelectionViewModel.SetDefaultToolsSource(this.Repository.GetToolPistons().ToList<ITool>(),
                                                                        this.SheetSelectionViewModel);

                this.ToolDieSelectionViewModel.SetProperty(this.Item,
                                                           PropertySupport.ExtractPropertyName(() => this.Item.ToolDie));
                this.ToolDieSelectionViewModel.SetDefaultToolsSource(this.Repository.GetToolDies().ToList<ITool>(),
                                                                     this.SheetSelectionViewModel);

                // Checks run only when editing is enabled; a read-only view keeps the errors
                // cleared above.
                if (this.IsEditingEnabled)
                {
                    // Only a new item gets the measurement check and active tool filters on load;
                    // an existing item only gets the sheet check, and its tool filters stay as
                    // they are until the user changes them.
                    if (this.IsNew)
                    {
                        this.CheckToolsForSheet();
                        this.CheckToolsForMeasurements();

                        this.ToolPistonSelectionViewModel.ActivateFilter();
                        this.ToolDieSelectionViewModel.ActivateFilter();
                    }
                    else
                    {
                        this.CheckToolsForSheet();
                    }
                }

                // Handlers are attached again only after binding and checks are complete, so only
                // later user changes reach OnCheckSelectionPropertyViewModels.
                this.SheetSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
                this.ToolPistonSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
                this.ToolDieSelectionViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
            }
        }

        /// <summary>
        /// Updates the property value
        /// </summary>
        /// <param name="itemPropertyName">The name of the item property that has changed</param>
        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
            if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.Sheet), StringComparison.Ordinal))
            {
                // The null checks skip the notification when the view has not yet read the command
                // property, since only then does a command exist.
                if (this.showSheetCommand != null)
                {
                    this.showSheetCommand.RaiseCanExecuteChanged();
                }
            }
            else if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.ToolPiston), StringComparison.Ordinal))
            {
                if (this.showToolPistonCommand != null)
                {
                    this.showToolPistonCommand.RaiseCanExecuteChanged();
                }
            }
            else if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.ToolDie), StringComparison.Ordinal))
            {
                if (this.showToolDieCommand != null)
                {
                    this.showToolDieCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Can show tool die action
        /// </summary>
        /// <returns>true if action can be executed, otherwise false</returns>
        private bool CanShowToolDieAction()
        {
            if (this.HasItem && this.Item.ToolDie != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows tool die in workspace
        /// </summary>
        private void ShowToolDieAction()
        {
            if (this.CanShowToolDieAction())
            {
                this.EventAggregator.GetEvent<ShowItemEvent<IToolDie>>().Publish(this.Item.ToolDie);
            }
        }

        /// <summary>
        /// Can show tool piston action
        /// </summary>
        /// <returns>true if action can be executed, otherwise false</returns>
        private bool CanShowToolPistonAction()
        {
            if (this.HasItem && this.Item.ToolPiston != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows tool piston in workspace
        /// </summary>
        private void ShowToolPistonAction()
        {
            if (this.CanShowToolPistonAction())
            {
                this.EventAggregator.GetEvent<ShowItemEvent<IToolPiston>>().Publish(this.Item.ToolPiston);
            }
        }

        /// <summary>
        /// Can show sheet action
        /// </summary>
        /// <returns>true if action can be executed, otherwise false</returns>
        private bool CanShowSheetAction()
        {
            if (this.HasItem && this.Item.Sheet != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows sheet in workspace
        /// </summary>
        private void ShowSheetAction()
        {
            if (this.CanShowSheetAction())
            {
                this.EventAggregator.GetEvent<ShowItemEvent<ISheet>>().Publish(this.Item.Sheet);
            }
        }

        /// <summary>
        /// Called if a selection property (tool or sheet) has changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The property changed event args</param>
        private void OnCheckSelectionPropertyViewModels(object sender, PropertyChangedEventArgs e)
        {
            // Filters that are already active are applied again after any selection change so the
            // tool lists follow the current sheet; inactive filters stay off.
            if (this.ToolPistonSelectionViewModel.IsFilterActivated)
            {
                this.ToolPistonSelectionViewModel.ActivateFilter();
            }

            if (this.ToolDieSelectionViewModel.IsFilterActivated)
            {
                this.ToolDieSelectionViewModel.ActivateFilter();
            }

            var sheetPropertyName = PropertySupport.ExtractPropertyName(() => this.SheetSelectionViewModel.Value);

            // Only a change of the selected sheet repeats the sheet check; only a change of upper
            // or lower tool repeats the measurement check.
            if (String.Equals(e.PropertyName, sheetPropertyName, StringComparison.Ordinal))
            {
                this.CheckToolsForSheet();
            }

            var toolPistonPropertyName = PropertySupport.ExtractPropertyName(() => this.ToolPistonSelectionViewModel.Value);
            var toolDiePropertyName = PropertySupport.ExtractPropertyName(() => this.ToolDieSelectionViewModel.Value);

            if (String.Equals(e.PropertyName, toolPistonPropertyName, StringComparison.Ordinal) ||
                String.Equals(e.PropertyName, toolDiePropertyName, StringComparison.Ordinal))
            {
                this.CheckToolsForMeasurements();
            }
        }

        /// <summary>
        /// Checks if the tool combination selected has tool group pairs in repository
        /// </summary>
        private void CheckToolsForMeasurements()
        {
            if (this.IsEditingEnabled)
            {
                ISheet sheet = null;
                // Each selection holds a wrapper whose inner Value is the actual entity; a missing
                // wrapper or an entity of another type leaves the local value null.
                if (this.SheetSelectionViewModel.Value != null)
                {
                    sheet = this.SheetSelectionViewModel.Value.Value as ISheet;
                }
                IToolPiston toolPiston = null;
                if (this.ToolPistonSelectionViewModel.Value != null)
                {
                    toolPiston = this.ToolPistonSelectionViewModel.Value.Value as IToolPiston;
                }
                IToolDie toolDie = null;
                if (this.ToolDieSelectionViewModel.Value != null)
                {
                    toolDie = this.ToolDieSelectionViewModel.Value.Value as IToolDie;
                }

                // With any of sheet, upper tool or lower tool missing, nothing is checked and the
                // existing error on the upper tool selection stays unchanged.
                if (sheet != null && toolPiston != null && toolDie != null)
                {
                    // check if coating, foil and scratch-free definitions exist for material
                    var coatingTypeDefinition = this.Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating);
                    var foilTypeDefinition = this.Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetFoilType);
                    var scratchFreeDefinition = this.Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetScratchFree);

                    // get tool group pairs
                    var toolGroupPairs =
                        this.Repository.GetToolGroupPairs(sheet.Material.Name, sheet.Thickness, Precisions.PrecisionDoubleType,
                                                          (Coating)coatingTypeDefinition.GetValue(sheet),
                                                          (FoilType)foilTypeDefinition.GetValue(
                                                              sheet), (bool)scratchFreeDefinition.GetValue(sheet),
                                                          ApplicationSettings.UnitSystemType);
                    var toolGroupPairFound = false;

                    // A match needs both tools inside the same tool group pair: the upper tool in
                    // its piston group and the lower tool in its die group. Matching tools from
                    // two different pairs do not count.
                    foreach (var toolGroupPair in toolGroupPairs)
                    {
                        var pistons = toolGroupPair.ToolPistonGroup.ToolPistons;
                        // Tools are compared by reference, so an equal but separate instance is
                        // not found.
                        if (pistons.Where(tool => toolPiston == tool).Count() > 0)
                        {
                            var dies = toolGroupPair.ToolDieGroup.ToolDies;
                            if (dies.Where(tool => toolDie == tool).Count() > 0)
                            {
                                toolGroupPairFound = true;
                                break;
                            }
                        }
                    }             

                    // The result is reported only on the upper tool selection, even when the lower
                    // tool is the cause.
                    if (toolGroupPairFound)
                    {
                        DataErrorInfoBehavior.SetError(() => this.ToolPistonSelectionViewModel, String.Empty);
                    }
                    else
                    {
                        DataErrorInfoBehavior.SetError(() => this.ToolPistonSelectionViewModel, Localization.GetLocalizedMelradexMessage(60882, "Für die Kombination aus diesem Blech, diesem Ober- und Unterwerkzeug existieren keine werkzeugbezogenen Messwerte.", new object[0]));
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the sheet selected has default tool pairs in repository
        /// </summary>
        private void CheckToolsForSheet()
        {
            var message = String.Empty;

            var defaultToolPairs = this.Repository.GetDefaultToolPairs();
            // The edited item is counted too if it is already in the repository, which new items
            // and copies are, so the warning needs a count above one. For example, the current
            // pair and one other with the same sheet give 2 and show the warning. Pairs without a
            // sheet count against an item that also has none.
            var countToolPairsWithSheet = defaultToolPairs.Count(defaultToolPair => defaultToolPair.Sheet == this.Item.Sheet);

            if (countToolPairsWithSheet > 1)
            {
                message = Localization.GetLocalizedMelradexMessage(60863, "Für dieses Blech sind bereits Vorzugswerkzeuge vorhanden.", new object[0]);
                DataErrorInfoBehavior.SetError(() => this.HasError, message);
            }
            else
            {
                DataErrorInfoBehavior.SetError(() => this.HasError, String.Empty);
            }
        }
    }
}
