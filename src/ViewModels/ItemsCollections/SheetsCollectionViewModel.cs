using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

    /// <summary>
    /// ViewModel für die Bleche.
    /// </summary>
    public class SheetsCollectionViewModel : ItemsCollectionViewModel<ISheet>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SheetsCollectionViewModel"/> Klasse.
        /// </summary>
        public SheetsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SheetsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems</param>
        public SheetsCollectionViewModel(Func<ICollection<ISheet>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<ISheet> CreateItemViewModel()
        {
            // Each sheet row is wrapped in a SheetViewModel.
            return new SheetViewModel();
        }
    }
}
