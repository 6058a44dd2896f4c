using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using System;
using System.Collections.Generic;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für die Materialien.
    /// </summary>
    public class MaterialsCollectionViewModel : ItemsCollectionViewModel<IMaterial>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MaterialsCollectionViewModel"/> Klasse.
        /// </summary>
        public MaterialsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MaterialsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems</param>
        public MaterialsCollectionViewModel(Func<ICollection<IMaterial>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IMaterial> CreateItemViewModel()
        {
            // Each material row is wrapped in a MaterialViewModel.
            return new MaterialViewModel();
        }
    }
}
