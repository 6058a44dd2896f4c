using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für Maschinenparameter.
    /// </summary>
    public class MachineFormulariesCollectionViewModel : FormulariesCollectionViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachineFormulariesCollectionViewModel"/> Klasse.
        /// </summary>
        public MachineFormulariesCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MachineFormulariesCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems</param>
        public MachineFormulariesCollectionViewModel(Func<ICollection<IFormulary>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Fügt ein neues Item hinzu.
        /// </summary>
        protected override void AddItem()
        {
            // Adding does not create the item here; it publishes an event tagged with the Machine
            // assignment so that a subscriber builds the formulary.
            if (this.CanAddItem())
            {
                // create a new formulary
                this.EventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(FormularyAssignment.Machine));
            }
        }
    }
}
