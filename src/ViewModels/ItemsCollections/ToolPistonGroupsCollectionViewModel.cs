using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für die Stempelgruppe.
    /// </summary>
    public class ToolPistonGroupsCollectionViewModel : ItemsCollectionViewModel<IToolPistonGroup>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolPistonGroupsCollectionViewModel"/> Klasse.
        /// </summary>
        public ToolPistonGroupsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolPistonGroupsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems.</param>
        public ToolPistonGroupsCollectionViewModel(Func<ICollection<IToolPistonGroup>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IToolPistonGroup> CreateItemViewModel()
        {
            // Each punch group row is wrapped in a ToolPistonGroupViewModel.
            return new ToolPistonGroupViewModel();
        }
    }
}
