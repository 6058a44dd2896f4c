using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für Biegemaschinen.
    /// </summary>
    public class MachineBendingsCollectionViewModel : ItemsCollectionViewModel<IMachineBending>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachineBendingsCollectionViewModel"/> Klasse.
        /// </summary>
        public MachineBendingsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachineBendingsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems</param>
        public MachineBendingsCollectionViewModel(Func<ICollection<IMachineBending>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IMachineBending> CreateItemViewModel()
        {
            // Each machine bending row is wrapped in a MachineBendingViewModel.
            return new MachineBendingViewModel();
        }
    }
}
