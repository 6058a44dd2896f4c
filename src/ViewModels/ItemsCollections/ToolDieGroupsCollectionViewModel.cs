using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für die Gesenkgruppe.
    /// </summary>
    public class ToolDieGroupsCollectionViewModel : ItemsCollectionViewModel<IToolDieGroup>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolDieGroupsCollectionViewModel"/> Klasse.
        /// </summary>
        public ToolDieGroupsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolDieGroupsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems.</param>
        public ToolDieGroupsCollectionViewModel( Func<ICollection<IToolDieGroup>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IToolDieGroup> CreateItemViewModel()
        {
            // Each die group row is wrapped in a ToolDieGroupViewModel.
            return new ToolDieGroupViewModel();
        }
    }
}
