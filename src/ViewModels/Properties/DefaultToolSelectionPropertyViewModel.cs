/*
 * Restricts a tool selection list to the tools that fit the currently selected sheet.
 * SetDefaultToolsSource must run first: it stores the full tool list and the sheet selection view
 * model, and fills the list with every tool sorted alphanumerically by name. ActivateFilter
 * subscribes to the sheet view model's change notifications and filters once straight away. Each
 * later notification reruns OnFilterUpdate, which asks the repository for tool group pairs
 * matching the sheet's material, thickness and attributes. DeactivateFilter unsubscribes and
 * restores the full list, and Clear does the same before the base reset.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Microsoft.Practices.Prism.Mvvm;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
    using Melradex.Software.Shared.Cad.Common.Comparer;

    public class DefaultToolSelectionPropertyViewModel : SelectionPropertyViewModel
    {
        /// <summary>
        /// Created once in the constructor so that ActivateFilter and DeactivateFilter add and
        /// remove the same delegate instance.
        /// </summary>
        private readonly PropertyChangedEventHandler selectionSheetPropertyChangedHandler;
        private readonly ObservableCollection<ISheet> allSheets;
        private SheetSelectionPropertyViewModel sheetViewModel;
        private ICollection<ITool> allTools;

        /// <summary>
        /// Shared entry with an empty label and a null value, assigned to Value whenever no tool
        /// remains selected.
        /// </summary>
        private SelectionPropertyViewModel.LabeledValue nullLabeledValue = new SelectionPropertyViewModel.LabeledValue()
        {
            Label = string.Empty,
            Value = null
        };

        public DefaultToolSelectionPropertyViewModel()
        {
            this.IsFilterActivated = false;
            this.allSheets = new ObservableCollection<ISheet>();
            this.selectionSheetPropertyChangedHandler = new PropertyChangedEventHandler(this.OnFilterUpdate);
        }

        public bool IsFilterActivated { get; set; }

        /// <summary>
        /// Copies the tool list, so later changes to the caller's collection do not reach the
        /// filter. sheetViewModel and allTools are set together here, so a non-null sheetViewModel
        /// means allTools is set as well.
        /// </summary>
        public void SetDefaultToolsSource(ICollection<ITool> allTools, SheetSelectionPropertyViewModel sheetViewModel)
        {
            this.sheetViewModel = sheetViewModel;
            this.allTools = new List<ITool>(allTools);
            this.allSheets.Clear();
            foreach (var valueItem in sheetViewModel.ValuesSource)
            {
                var sheet = valueItem.Value as ISheet;
                this.allSheets.Add(sheet);
            }

            this.SetValuesSource(this.allTools, tool => tool.Name, (tool1, tool2) => AlphaNumericComparer.Comparer(tool1.Name, tool2.Name));
        }

        public void ActivateFilter()
        {
            // The flag keeps repeated calls from subscribing the handler twice.
            if (!this.IsFilterActivated)
            {
                if (this.sheetViewModel != null )
                {
                    this.sheetViewModel.PropertyChanged += this.selectionSheetPropertyChangedHandler;
                }

                // Filters immediately, because otherwise the current sheet selection would only
                // take effect after its next change.
                this.OnFilterUpdate(this.sheetViewModel, new PropertyChangedEventArgs(PropertySupport.ExtractPropertyName(() => this.sheetViewModel.Value)));
                this.IsFilterActivated = true;
            }
        }

        /// <summary>
        /// Unsubscribes even when the filter was not active. The list goes back to all tools, or to
        /// an empty list if SetDefaultToolsSource has not run yet.
        /// </summary>
        public void DeactivateFilter()
        {
            if (this.sheetViewModel != null)
            {
                this.sheetViewModel.PropertyChanged -= this.selectionSheetPropertyChangedHandler;
            }

            if (this.allTools != null)
            {
                this.SetValuesSource(this.allTools, tool => tool.Name, (tool1, tool2) => AlphaNumericComparer.Comparer(tool1.Name, tool2.Name));
            }
            else
            {
                this.SetValuesSource(new List<ITool>(), tool => tool.Name, (tool1, tool2) => AlphaNumericComparer.Comparer(tool1.Name, tool2.Name));
            }

            this.IsFilterActivated = false;
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        /// <summary>
        /// Deactivating first detaches this object from the sheet view model before the base reset
        /// runs.
        /// </summary>
        public override void Clear()
        {
            this.DeactivateFilter();
            base.Clear();
        }

        /// <summary>
        /// Reruns on every property change of the sheet view model, because the event arguments are
        /// never checked. Does nothing when there is no property or no sheet view model.
        /// </summary>
        private void OnFilterUpdate(object sender, PropertyChangedEventArgs e)
        {
            if (this.HasProperty)
            {
                if (this.sheetViewModel == null)
                {
                    return;
                }

                // Read before SetValuesSource replaces the list, so the previous selection can be
                // looked up again in the new list.
                var tempTool = this.GetPropertyValue<ITool>();
                IList<ITool> toolsForSheet = new List<ITool>();
                var selectedSheet = (ISheet)null;
                if (this.sheetViewModel.Value != null)
                {
                    selectedSheet = this.sheetViewModel.Value.Value as ISheet;
                }

                if (selectedSheet != null)
                {
                    var coatingDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating);
                    var foilTypeDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetFoilType);
                    var scratchFreeDefinition = Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetScratchFree);

                    // Coating, foil type and scratch-free come from attribute definitions and are cast
                    // directly; a sheet whose attribute values are of another type throws here.
                    var toolGroupPairs = Repository.GetToolGroupPairs(
                         selectedSheet.Material.Name,
                         selectedSheet.Thickness,
                         Precisions.PrecisionDoubleType,
                         (Coating)coatingDefinition.GetValue(selectedSheet),
                         (FoilType)foilTypeDefinition.GetValue(selectedSheet),
                         (bool)scratchFreeDefinition.GetValue(selectedSheet),
                         ApplicationSettings.UnitSystemType);

                    // A set, so a tool shared by several pairs is kept only once: two pairs that
                    // use the same die give that die a single entry.
                    var tools = new HashSet<ITool>();
                    foreach (var toolGroupPair in toolGroupPairs)
                    {
                        foreach (var toolPiston in toolGroupPair.ToolPistonGroup.ToolPistons)
                        {
                            tools.Add(toolPiston);
                        }

                        foreach (var toolDie in toolGroupPair.ToolDieGroup.ToolDies)
                        {
                            tools.Add(toolDie);
                        }
                    }

                    // Keeps only tools that are in the full list, so the repository cannot
                    // introduce tools this editor does not know about.
                    toolsForSheet = allTools.Where(tool => tools.Contains(tool)).ToList();

                    this.SetValuesSource(toolsForSheet, tool => tool.Name, (tool1, tool2) => AlphaNumericComparer.Comparer(tool1.Name, tool2.Name));

                    if (toolsForSheet.Count >= 1)
                    {
                        if (tempTool != null)
                        {
                            // == on the interface type compares references, so the previous tool
                            // stays selected only if that exact object is in the new list;
                            // otherwise the selection is emptied.
                            if (this.ValuesSource.FirstOrDefault(labelValue => (ITool)labelValue.Value == tempTool) != null)
                            {
                                this.Value = this.ValuesSource.FirstOrDefault(labelValue => (ITool)labelValue.Value == tempTool);
                            }
                            else
                            {
                                this.Value = this.nullLabeledValue;
                            }
                        }
                        else
                        {
                            this.Value = this.nullLabeledValue;
                        }
                    }
                }

                // there are no tools for the selected sheet.
                if (toolsForSheet.Count == 0)
                {
                    // Reached when no sheet is selected or the repository returned no matching
                    // tools: the list is emptied and the selection is cleared.
                    this.SetValuesSource(new List<ITool>(), tool => tool.Name, (tool1, tool2) => AlphaNumericComparer.Comparer(tool1.Name, tool2.Name));
                    this.Value = this.nullLabeledValue;
                }
            }
        }
    }
}
