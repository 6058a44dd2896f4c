/*
 * A collection of default tool pairs, where each item is wrapped in a DefaultToolPairViewModel.
 * The optional constructor stores the loading delegate in GetItemsFunction. AreMachinesAvailable
 * reports whether the repository holds any machines.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    using BaseClasses;
    using Infrastructure.Interfaces;
    using Infrastructure.MockUps;
    using System;
    using Items;

    public class DefaultToolPairsCollectionViewModel : ItemsCollectionViewModel<IDefaultToolPair>
    {
        /// <summary>
        /// Null until first read, then caches the answer for the life of this instance.
        /// </summary>
        private bool? areMachinesAvailable = null;

        // --- Constructor(s) ---
        public DefaultToolPairsCollectionViewModel()
        {
        }

        public DefaultToolPairsCollectionViewModel(Func<System.Collections.Generic.ICollection<IDefaultToolPair>> getItemsFunction)
            : this()
        {
            GetItemsFunction = getItemsFunction;
        }

        // --- Property(es) ---
        public bool AreMachinesAvailable
        {
            get
            {
                // In design mode it returns true without touching the repository.
                if (DesignMode.IsInDesignMode) return true;

                // The repository is asked only once. With 0 machines the value is cached as false,
                // and later reads reuse it.
                if (!areMachinesAvailable.HasValue)
                    areMachinesAvailable = Repository.GetMachines().Count > 0;

                return areMachinesAvailable.Value;
            }
        }


        // --- Method(s) ---
        protected override CollectionItemViewModel<IDefaultToolPair> CreateItemViewModel()
        {
            // Supplies the wrapper type for each tool pair in this collection.
            return new DefaultToolPairViewModel();
        }
    }
}
