/*
 * Presents a read-only search result split into seven typed collections: materials, sheets, tool
 * pistons, tool dies, tool piston groups, tool die groups and machines. FindByString(string)
 * stores a non-empty term and raises a change for Title. It then calls the private FindByString,
 * which reloads each collection from Repository, keeps only items whose Name contains the term
 * ignoring case, and raises a change for that collection's property. Refresh reruns the same
 * filter with the stored term, and Clear empties the base state and each collection. Editing and
 * validation members report a fixed read-only, unmodified, error-free state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    /// <summary>
    /// Represents a find results content view model.
    /// </summary>
    public class FindResultsContentViewModel : ViewModelBase, IContentViewModel, IEditableViewModel, IDataErrorInfo
    {
        #region private fields

        /// <summary>
        /// The seven collections are created once and never replaced, and the collection properties
        /// return these same instances. Bindings therefore keep pointing at them while only their
        /// contents change.
        /// </summary>
        private readonly MaterialsCollectionViewModel materialsCollection = new MaterialsCollectionViewModel();
        private readonly SheetsCollectionViewModel sheetsCollection = new SheetsCollectionViewModel();
        private readonly ToolPistonsCollectionViewModel toolPistonsCollection = new ToolPistonsCollectionViewModel();
        private readonly ToolDiesCollectionViewModel toolDiesCollection = new ToolDiesCollectionViewModel();
        private readonly ToolPistonGroupsCollectionViewModel toolPistonGroupsCollection = new ToolPistonGroupsCollectionViewModel();
        private readonly ToolDieGroupsCollectionViewModel toolDieGroupsCollection = new ToolDieGroupsCollectionViewModel();
        private readonly MachinesCollectionViewModel machinesCollection = new MachinesCollectionViewModel();

        /// <summary>
        /// Holds the last non-empty search term. It starts empty, so until a search with text has
        /// run, Title shows the plain label and the private FindByString takes its empty branch.
        /// </summary>
        private string findString = string.Empty;

        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new content view model for find results.
        /// </summary>
        public FindResultsContentViewModel()
        {
            // ShowItemsOnly is set once on every collection here, before any items are loaded into
            // them.
            materialsCollection.ShowItemsOnly = true;
            sheetsCollection.ShowItemsOnly = true;
            toolPistonsCollection.ShowItemsOnly = true;
            toolDiesCollection.ShowItemsOnly = true;
            toolPistonGroupsCollection.ShowItemsOnly = true;
            toolDieGroupsCollection.ShowItemsOnly = true;
            machinesCollection.ShowItemsOnly = true;
        }
        #endregion

        #region properties
        /// <summary>Title of the content.</summary>
        public string Title
        {
            get
            {
                // Plain title used while no term is stored; with findString "flange" the second
                // message is formatted and 'flange' replaces {0}.
                string title = Localization.GetLocalizedMelradexMessage(60621, "Suchergebnis");
                if (!string.IsNullOrEmpty(findString))
                {
                    title = string.Format(Localization.GetLocalizedMelradexMessage(60622, "Suchergebnis für '{0}'"), findString);
                }
                return title;
            }
        }

        /// <summary>True, if the view model contains content.</summary>
        public bool HasContent
        {
            get { return true; }
        }

        /// <summary>True, if the content is read only content.</summary>
        public bool IsReadOnlyContent
        {
            // Results cannot be edited, so IsModified and HasError stay false. Error and the
            // IDataErrorInfo indexer return empty strings, which reports no error for any
            // property.
            get { return true; }
        }

        /// <summary>Is modified flag.</summary>
        public bool IsModified
        {
            get { return false; }
        }

        /// <summary>True, if there is an error.</summary>
        public bool HasError
        {
            get { return false; }
        }

        /// <summary>Error.</summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>Indexer for data error info.</summary>
        public string this[string propertyName]
        {
            get { return string.Empty; }
        }

        /// <summary>Materials collection view model.</summary>
        public MaterialsCollectionViewModel Materials
        {
            get { return materialsCollection; }
        }

        /// <summary>Sheets collection view model.</summary>
        public SheetsCollectionViewModel Sheets
        {
            get { return sheetsCollection; }
        }

        /// <summary>Tool pistons collection view model.</summary>
        public ToolPistonsCollectionViewModel ToolPistons
        {
            get { return toolPistonsCollection; }
        }

        /// <summary>Tool dies collection view model.</summary>
        public ToolDiesCollectionViewModel ToolDies
        {
            get { return toolDiesCollection; }
        }

        /// <summary>Tool piston groups collection view model.</summary>
        public ToolPistonGroupsCollectionViewModel ToolPistonGroups
        {
            get { return toolPistonGroupsCollection; }
        }

        /// <summary>Tool die groups collection view model.</summary>
        public ToolDieGroupsCollectionViewModel ToolDieGroups
        {
            get { return toolDieGroupsCollection; }
        }

        /// <summary>Machines collection view model.</summary>
        public MachinesCollectionViewModel Machines
        {
            get { return machinesCollection; }
        }
        #endregion

        #region public method
        /// <summary>
        /// Finds items by string.
        /// </summary>
        /// <param name="find">Find string</param>
        public void FindByString(string find)
        {
            // A null or empty argument does not clear the stored term. The previous term is kept
            // and the search reruns with it, so FindByString("") after FindByString("die") repeats
            // the "die" search.
            if (!string.IsNullOrEmpty(find))
            {
                findString = find;
                this.OnPropertyChanged(() => Title);
            }

            // Runs even when the term did not change, so every call reloads all seven collections
            // from Repository.
            FindByString();
        }

        /// <summary>
        /// Refreshes the view model.
        /// </summary>
        public void Refresh()
        {
            // Reuses the stored term to pick up changes in Repository without raising a change for
            // Title.
            FindByString();
        }


        /// <summary>
        /// Clears the view model.
        /// </summary>
        public override void Clear()
        {
            // findString is not reset here. A later Refresh therefore reloads results for the old
            // term, and Title still shows it.
            base.Clear();

            materialsCollection.Clear();
            sheetsCollection.Clear();
            toolPistonsCollection.Clear();
            toolDiesCollection.Clear();
            toolPistonGroupsCollection.Clear();
            toolDieGroupsCollection.Clear();
            machinesCollection.Clear();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Finds by string.
        /// </summary>
        private void FindByString()
        {
            // Matching is an ordinal, case-insensitive substring test (IndexOf >= 0). For example,
            // the term "plate" matches "Steel Plate 2mm" and "PLATEAU" but not "Plat". Each
            // collection gets a materialized list, so later changes in Repository show only after
            // another search or Refresh.
            if (!string.IsNullOrEmpty(findString))
            {
                // material
                materialsCollection.SetItems(Repository.GetMaterials().Where(material => material.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                // Raised after each SetItems so bindings re-read the property even though the
                // instance is unchanged. The same pattern follows each collection below.
                this.OnPropertyChanged(() => Materials);

                // sheets
                sheetsCollection.SetItems(Repository.GetSheets().Where(sheet => sheet.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => Sheets);

                // tool pistons
                toolPistonsCollection.SetItems(Repository.GetToolPistons().Where(toolPiston => toolPiston.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => ToolPistons);

                // tool dies
                toolDiesCollection.SetItems(Repository.GetToolDies().Where(toolDie => toolDie.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => ToolDies);

                // tool piston groups
                toolPistonGroupsCollection.SetItems(Repository.GetToolPistonGroups().Where(toolPistonGroup => toolPistonGroup.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => ToolPistonGroups);

                // tool die groups
                toolDieGroupsCollection.SetItems(Repository.GetToolDieGroups().Where(toolDieGroup => toolDieGroup.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => ToolDieGroups);

                // machines
                machinesCollection.SetItems(Repository.GetMachines().Where(machine => machine.Name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
                this.OnPropertyChanged(() => Machines);
            }
            else
            {
                // Materials
                materialsCollection.SetItems(null);
                this.OnPropertyChanged(() => Materials);

                // Sheets
                sheetsCollection.SetItems(null);
                this.OnPropertyChanged(() => Sheets);

                // Tool pistons
                toolPistonsCollection.SetItems(null);
                this.OnPropertyChanged(() => ToolPistons);

                // Tool dies
                toolDiesCollection.SetItems(null);
                this.OnPropertyChanged(() => ToolDies);

                // Tool piston groups
                toolPistonGroupsCollection.SetItems(null);
                this.OnPropertyChanged(() => ToolPistonGroups);

                // Tool die groups
                toolDieGroupsCollection.SetItems(null);
                this.OnPropertyChanged(() => ToolDieGroups);

                // Machines
                machinesCollection.SetItems(null);
                // Change notifications are still raised in this branch, so views bound to every
                // collection property refresh alongside the null assignments.
                this.OnPropertyChanged(() => Machines);
            }
        }
        #endregion
    }
}
