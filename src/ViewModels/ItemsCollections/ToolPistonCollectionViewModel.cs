/*
 * A collection of tool pistons, where each item is wrapped in a ToolPistonViewModel. The loading
 * delegate passed to the constructor is stored in GetItemsFunction.
 * ToolPistonNamesCollectionViewModel adds no members and only forwards its constructors, so it
 * behaves like its base and differs only by type.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
    using System.Collections.Generic;
    using System;
    using BaseClasses;
    using Items;

    public class ToolPistonsCollectionViewModel : ItemsCollectionViewModel<IToolPiston>
    {
        // --- Constructor(s) ---
        public ToolPistonsCollectionViewModel()
        {
        }

        public ToolPistonsCollectionViewModel(Func<ICollection<IToolPiston>> getItemsFunction)
            : this()
        {
            // Stores the delegate without running it.
            GetItemsFunction = getItemsFunction;
        }

        // --- Method(s) ---
        protected override CollectionItemViewModel<IToolPiston> CreateItemViewModel()
        {
            // Supplies the wrapper type used for the pistons in this collection.
            return new ToolPistonViewModel();
        }
    }

    public class ToolPistonNamesCollectionViewModel : ToolPistonsCollectionViewModel
    {
        // --- Constructor(s) ---
        public ToolPistonNamesCollectionViewModel()
        {
        }

        /// <summary>
        /// Passes the delegate to the base constructor, which stores it.
        /// </summary>
        public ToolPistonNamesCollectionViewModel(Func<System.Collections.Generic.ICollection<Infrastructure.Interfaces.IToolPiston>> getItemsFunction)
            : base(getItemsFunction)
        {
        }
    }
}
