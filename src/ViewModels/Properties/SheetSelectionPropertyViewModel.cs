/*
 * Lets the user pick a sheet from a list that can be narrowed by material name and thickness.
 * SetSheetsSource stores a copy of the sheets, builds the sorted material and thickness choices,
 * and hands the full list to the base selection. Each filter change calls OnFilterUpdate, which
 * rebuilds the selectable values from that stored copy and keeps or picks a selection. Turning the
 * filter off, as SetSheetsSource, Refresh and Clear do, clears both filters and shows every sheet
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    public class SheetSelectionPropertyViewModel : SelectionPropertyViewModel
    {
        #region Constants

        #endregion

        #region Fields

        /// <summary>
        /// When false, OnFilterUpdate shows every sheet regardless of the material and thickness
        /// filters.
        /// </summary>
        private bool isFilterActive;

        private string materialFilter = string.Empty;

        /// <summary>
        /// Thickness in system length units; zero or less means no thickness constraint, and the
        /// getter then shows an empty string.
        /// </summary>
        private double thicknessFilter;

        /// <summary>
        /// Private copy of the sheets given to SetSheetsSource; OnFilterUpdate always filters from
        /// this full list.
        /// </summary>
        private ICollection<ISheet> allSheets;

        /// <summary>
        /// Distinct material names in alpha-numeric order, filled by SetSheetsSource as the
        /// material filter choices.
        /// </summary>
        private readonly ObservableCollection<string> allMaterials = new ObservableCollection<string>();

        /// <summary>
        /// Distinct thicknesses as display strings in ascending numeric order, filled by
        /// SetSheetsSource.
        /// </summary>
        private readonly ObservableCollection<string> allThicknesses = new ObservableCollection<string>();

        #endregion

        #region Constructors

        public SheetSelectionPropertyViewModel()
        {
        }

        #endregion

        #region Properties

        public bool IsFilterActive
        {
            get
            {
                return isFilterActive;
            }
            // Turning the filter off clears both filters without going through their setters, then
            // rebuilds the list unfiltered; turning it on changes nothing until a filter value is
            // set.
            set
            {
                if (isFilterActive != value)
                {
                    isFilterActive = value;

                    if (!isFilterActive)
                    {
                        materialFilter = string.Empty;
                        thicknessFilter = 0;

                        OnPropertyChanged(() => MaterialFilter);
                        OnPropertyChanged(() => ThicknessFilter);

                        OnFilterUpdate();
                    }

                    OnPropertyChanged(() => IsFilterActive);
                }
            }
        }

        public ObservableCollection<string> AllMaterials
        {
            get
            {
                return allMaterials;
            }
        }

        public string MaterialFilter
        {
            get
            {
                return materialFilter;
            }
            set
            {
                if (materialFilter != value)
                {
                    materialFilter = value;

                    // The list is rebuilt before MaterialFilter is announced; an empty string
                    // matches any material.
                    OnFilterUpdate();

                    OnPropertyChanged(() => MaterialFilter);
                }
            }
        }

        public ObservableCollection<string> AllThicknesses
        {
            get
            {
                return allThicknesses;
            }
        }

        public string ThicknessFilter
        {
            get
            {
                if (thicknessFilter > 0.0)
                {
                    return PhysicalValue.ConvertFromSystemToDisplayValue(thicknessFilter, ApplicationSettings.LengthUnit, ApplicationSettings.LengthNumberOfDecimalPlaces);
                }

                return string.Empty;
            }
            set
            {
                // Text that fails to parse is ignored: the old thickness stays and no change is
                // raised. Empty text removes the thickness constraint.
                if (!string.IsNullOrEmpty(value))
                {
                    double parsedThickness;
                    // Parsed as a system length unit, while the getter formats in the configured
                    // display unit.
                    if (PhysicalValue.TryParse(value, PhysicalUnit.SystemLengthUnit, out parsedThickness))
                    {
                        thicknessFilter = parsedThickness;

                        OnFilterUpdate();

                        OnPropertyChanged(() => ThicknessFilter);
                    }
                }
                else
                {
                    thicknessFilter = 0.0;

                    OnFilterUpdate();

                    OnPropertyChanged(() => ThicknessFilter);
                }
            }
        }

        #endregion

        #region Methods

        public void SetSheetsSource(ICollection<ISheet> allSheets)
        {
            // Reset first, so the new sheets are shown unfiltered and the old filter values are
            // cleared.
            IsFilterActive = false;

            // Copied, so later changes to the caller's collection do not change what the filter
            // works on.
            this.allSheets = new List<ISheet>(allSheets);

            allMaterials.Clear();

            allThicknesses.Clear();

            var materialList = new List<IMaterial>();
            var thicknessesList = new List<double>();

            foreach (var sheet in this.allSheets)
            {
                // A sheet without a material adds no material entry.
                if (sheet.Material != null && !materialList.Contains(sheet.Material))
                {
                    materialList.Add(sheet.Material);
                }

                // Thicknesses closer than Precisions.PrecisionDoubleType count as one, and the
                // first one seen stays. If the tolerance were 0.001, sheets of 1.5, 1.5004 and 2.0
                // would give the entries 1.5 and 2.0.
                if (!thicknessesList.Any(number => Math.Abs(sheet.Thickness - number) < Precisions.PrecisionDoubleType))
                {
                    thicknessesList.Add(sheet.Thickness);
                }
            }

            materialList.Sort((material1, material2) => Melradex.Software.Shared.Cad.Common.Comparer.AlphaNumericComparer.Comparer(material1.Name, material2.Name));

            // Sorted as numbers before formatting, so 2 comes before 10, which a text sort would
            // not do.
            thicknessesList.Sort();

            foreach (var m in materialList)
            {
                allMaterials.Add(m.Name);
            }

            foreach (var t in thicknessesList)
            {
                allThicknesses.Add(PhysicalValue.ConvertFromSystemToDisplayValue(t, ApplicationSettings.LengthUnit, ApplicationSettings.LengthNumberOfDecimalPlaces));
            }

            // Hands the full, unfiltered sheet list to the base, labelled and ordered by sheet
            // name.
            SetValuesSource(allSheets, v => v.Name, (sheet1, sheet2) => Melradex.Software.Shared.Cad.Common.Comparer.AlphaNumericComparer.Comparer(sheet1.Name, sheet2.Name));
        }

        /// <summary>
        /// The base runs first; the filter is then switched off, which clears both filters.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            IsFilterActive = false;
        }

        public override void Clear()
        {
            base.Clear();

            IsFilterActive = false;
        }

        /// <summary>
        /// Rebuilds the selectable values from allSheets using the current filters, then chooses
        /// the selection. Does nothing when no property is bound.
        /// </summary>
        private void OnFilterUpdate()
        {
            if (HasProperty)
            {
                // The current sheet is read before SetValuesSource replaces the values, so it can
                // be selected again below.
                var tempSheet = GetPropertyValue<ISheet>();

                IList<ISheet> filteredSheets = new List<ISheet>();
                if (isFilterActive)
                {
                    string materialName = null;
                    double? thickness = null;

                    if (!string.IsNullOrEmpty(MaterialFilter))
                    {
                        materialName = MaterialFilter;
                    }

                    if (thicknessFilter > 0.0)
                    {
                        thickness = thicknessFilter;
                    }

                    // A sheet passes when its material name matches exactly (ordinal,
                    // case-sensitive) and its thickness is within the tolerance; a sheet with no
                    // material fails any material filter. An empty material filter or a zero
                    // thickness skips that test.
                    filteredSheets = allSheets.Where(sheet => (string.IsNullOrEmpty(materialName) || (sheet.Material != null && string.Equals(sheet.Material.Name, materialName, StringComparison.Ordinal))) &&
                                                              (!thickness.HasValue || Math.Abs(sheet.Thickness - thickness.Value) < Precisions.PrecisionDoubleType)).ToList();
                }
                else
                {
                    filteredSheets = allSheets.ToList();
                }

                SetValuesSource(filteredSheets, v => v.Name, (sheet1, sheet2) => Melradex.Software.Shared.Cad.Common.Comparer.AlphaNumericComparer.Comparer(sheet1.Name, sheet2.Name));

                // A single match is selected automatically. Otherwise the earlier sheet is looked
                // up by reference; if it was filtered out, no entry matches and Value gets the
                // default. With no earlier sheet and several or no matches, Value is left
                // unchanged.
                if (filteredSheets.Count == 1)
                {
                    Value = ValuesSource.FirstOrDefault(labelValue => (ISheet)labelValue.Value == filteredSheets.FirstOrDefault());
                }
                else if (tempSheet != null)
                {
                    Value = ValuesSource.FirstOrDefault(labelValue => (ISheet)labelValue.Value == tempSheet);
                }
            }
        }

        #endregion
    }
}
