/*
 * A collection of tool dies, where each item is wrapped in a ToolDieViewModel. The loading
 * delegate passed to the constructor is stored in GetItemsFunction.
 * ToolDieNamesCollectionViewModel adds no members and only forwards its constructors, so it
 * behaves the same and differs only by type.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    using BaseClasses;
    using Infrastructure.Interfaces;
    using Items;
    using System;
    using System.Collections.Generic;

    public class ToolDiesCollectionViewModel : ItemsCollectionViewModel<IToolDie>
    {
        // --- Constructor(s) ---
        public ToolDiesCollectionViewModel()
        {
        }

        public ToolDiesCollectionViewModel(Func<ICollection<IToolDie>> getItemsFunction)
            : this()
        {
            // Stores the delegate without running it.
            GetItemsFunction = getItemsFunction;
        }

        // --- Method(s) ---
        protected override CollectionItemViewModel<IToolDie> CreateItemViewModel()
        {
            // Supplies the wrapper type used for the dies in this collection.
            return new ToolDieViewModel();
        }
    }

    public class ToolDieNamesCollectionViewModel : ToolDiesCollectionViewModel
    {
        // --- Constructor(s) ---
        public ToolDieNamesCollectionViewModel()
        {
        }

        /// <summary>
        /// Passes the delegate to the base constructor, which stores it.
        /// </summary>
        public ToolDieNamesCollectionViewModel(Func<System.Collections.Generic.ICollection<Infrastructure.Interfaces.IToolDie>> getItemsFunction)
            : base(getItemsFunction)
        {
        }
    }
}
