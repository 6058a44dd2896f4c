using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für Maschinen.
    /// </summary>
    public class MachinesCollectionViewModel : ItemsCollectionViewModel<IMachine>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachinesCollectionViewModel"/> Klasse.
        /// </summary>
        public MachinesCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachinesCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems</param>
        public MachinesCollectionViewModel(Func<ICollection<IMachine>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IMachine> CreateItemViewModel()
        {
            // Each machine row is wrapped in a MachineViewModel.
            return new MachineViewModel();
        }
    }
}
