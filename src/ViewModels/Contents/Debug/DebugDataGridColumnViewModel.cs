/*
 * Debug content that shows a sheets collection, for testing a data grid column. Its flags are
 * fixed: it always has content, is editable, and is never modified or in error. Refresh and Clear
 * pass through to the wrapped sheets collection.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents.Debug
{
    using Infrastructure.Interfaces;
    using ItemsCollections;

    public class DebugDataGridColumnViewModel : BaseClasses.ViewModelBase, Interfaces.IContentViewModel
    {
        // --- Field(s) ---
        private readonly SheetsCollectionViewModel sheetsCollectionViewModel;

        // --- Constructor(s) ---
        public DebugDataGridColumnViewModel()
        {
            // The lambda is not run here. It is handed to the collection, and the collection
            // decides when to ask the repository for sheets.
            sheetsCollectionViewModel = new SheetsCollectionViewModel(() => Repository.GetSheets());
        }

        // --- Property(es) ---
        public string Title
        {
            get { return "DataGrid Column Test"; }
        }

        public bool HasContent
        {
            get { return true; }
        }

        public bool IsReadOnlyContent
        {
            get { return false; }
        }

        public bool IsModified
        {
            get { return false; }
        }

        public bool HasError
        {
            get { return false; }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns an empty string for every property name, so validation shows no error for any
        /// field.
        /// </summary>
        public string this[string propertyName]
        {
            get { return string.Empty; }
        }

        // --- Property(es) ---
        public SheetsCollectionViewModel SheetsCollection
        {
            get { return sheetsCollectionViewModel; }
        }

        // --- Method(s) ---
        public void Refresh()
        {
            sheetsCollectionViewModel.Refresh();
        }

        // --- Method(s) ---
        public override void Clear()
        {
            base.Clear();

            // The base state is cleared first, then the wrapped collection is emptied.
            sheetsCollectionViewModel.Clear();
        }
    }
}
