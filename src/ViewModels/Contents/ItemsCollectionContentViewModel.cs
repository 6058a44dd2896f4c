namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    using System.Windows.Input;

    using BaseClasses;
    using Interfaces;
    using Infrastructure.Behaviors;
    using Infrastructure.Interfaces;
 
    /// <summary>
    /// Beschreibt den beinhaltenden Inhalt in Form einer datenbankbestimmenden ItemsCollection.
    /// </summary> 
    public class ItemsCollectionContentViewModel : ViewModelBase, IItemsCollectionContentViewModel
    {
        #region private fields

        /// <summary>
        /// Das IsModified-Flag der ItemVM.
        /// </summary>
        private bool isModified;

        /// <summary>
        /// Das HasError-Flag .
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Das assoziiert ItemsCollectionVM.
        /// </summary>
        private IItemsCollectionViewModel itemsCollection;

        #endregion

        #region protected properties

        /// <summary>
        /// Das IDataErrorInfoBehavior.
        /// </summary>
        protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }

        #endregion

        #region private fields

        private string title = "";

        #endregion

        #region constructor

        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public ItemsCollectionContentViewModel()
        {
            // Both constructors run this one, so the error behavior is never null when Error or
            // the indexer is read.
            DataErrorInfoBehavior = new DataErrorInfoBehavior();
        }

        /// <summary>
        /// Erstellt eine neue Instanz von <see cref="ItemsCollectionContentViewModel"/> mit der angegebenen <see cref="Title"/> und der zugeordneten <see cref="ItemsCollection"/>.
        /// </summary>
        /// <param name="title">Die Bezeichnung.</param>
        /// <param name="itemsCollection">Die dem Inhalt zugeordneten <see cref="IItemsCollectionViewModel"/>.</param>
        public ItemsCollectionContentViewModel(string title, IItemsCollectionViewModel itemsCollection) : this()
        {
            this.title = title;
            this.itemsCollection = itemsCollection;
        }

        #endregion

        #region IItemsCollectionContentViewModel

        /// <summary>
        /// Ruft die Bezeichnung ab.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Gibt an, ob diesem Inhalt eine Item-Collection zugeordnet ist.
        /// </summary>
        public bool HasContent
        {
            // A content built with the parameterless constructor, or one that has been cleared,
            // reports no content.
            get { return itemsCollection != null; }
        }

        /// <summary>
        /// Gibt an, ob der Inhalt nicht verändert werden kann.
        /// </summary>
        public virtual bool IsReadOnlyContent
        {
            get { return false; }
        }

        #endregion

        #region IEditableViewModel

        /// <summary>
        /// Ruft den ModifyStatus ab.
        /// </summary>
        public virtual bool IsModified
        {
            get { return isModified; }
            protected set { SetProperty(ref isModified, value); }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Ruft den ValidationStatus ab.
        /// </summary>
        public virtual bool HasError
        {
            get { return hasError; }
            protected set
            {
                // A validation error also counts as a modification, so the content stays flagged
                // as changed while an error is set. Clearing the error does not reset IsModified.
                SetProperty(ref hasError, value);
                IsModified = IsModified || hasError;
            }
        }

        /// <summary>
        /// Gets the Error message for the Vm as a whole.
        /// </summary>
        public virtual string Error
        {
            get { return DataErrorInfoBehavior.Error; }
        }

        /// <summary>
        /// Gets the Error message for the property with the given name.
        /// </summary>
        /// <param name="propertyName">The name.</param>
        public virtual string this[string propertyName]
        {
            get { return DataErrorInfoBehavior[propertyName]; }
        }

        #endregion

        #region IItemsCollectionContentViewModel

        /// <summary>
        /// Ruft die dem Inhalt zugeordnete ItemsCollection ab.
        /// </summary>
        public IItemsCollectionViewModel ItemsCollection
        {
            get { return itemsCollection; }
        }

        /// <summary>
        /// Ruft den Command zum hinzufügen eines Items auf.
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                // Without an associated collection every command getter returns null, so bound
                // controls get no command instead of an exception.
                if (itemsCollection != null)
                {
                    return itemsCollection.AddItemCommand;
                }
                return null;
            }
        }

        /// <summary>
        /// Ruft den Command zum anzeigen der Eigenschaften des ausgewählten Items auf.
        /// </summary>
        public ICommand ShowItemCommand
        {
            get
            {
                if (itemsCollection != null)
                {
                    return itemsCollection.ShowItemCommand;
                }
                return null;
            }
        }

        /// <summary>
        /// Ruft den Command zum kopieren des ausgewählten Items auf.
        /// </summary>
        public ICommand CopyItemCommand
        {
            get
            {
                if (itemsCollection != null)
                {
                    return itemsCollection.CopyItemCommand;
                }
                return null;
            }
        }

        /// <summary>
        /// Ruft den Command zum Löschen der ausgewählten Items auf.
        /// </summary>
        public ICommand DeleteItemsCommand
        {
            get
            {
                if (itemsCollection != null)
                {
                    return itemsCollection.DeleteItemsCommand;
                }
                return null;
            }
        }

        #endregion
   
        #region public methods

        /// <summary>
        /// Löscht die dem Inhalt zugeordnete <see cref="ItemsCollection"/>.
        /// </summary>
        public override void Clear()
        {
            // The base class is cleared first, then the collection is cleared and dropped;
            // afterwards HasContent is false and all command getters return null.
            base.Clear();
            if (itemsCollection != null)
            {
                itemsCollection.Clear();
                itemsCollection = null;
            }
        }

        /// <summary>
        /// Lädt die <see cref="ItemsCollection"/> neu.
        /// </summary>
        public void Refresh()
        {
            if (itemsCollection != null)
            {
                // Refresh does nothing once Clear has removed the collection.
                itemsCollection.Refresh();
            }
        }

        #endregion
    }
}
