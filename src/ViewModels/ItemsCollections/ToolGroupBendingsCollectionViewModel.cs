using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Shared.Cad.Common.Comparer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
    /// <summary>
    /// ViewModel für die Biegegruppe.
    /// </summary>
    public class ToolGroupBendingsCollectionViewModel : ItemsCollectionViewModel<IToolGroupBending>
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolGroupBendingsCollectionViewModel"/> Klasse.
        /// </summary>
        public ToolGroupBendingsCollectionViewModel()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolGroupBendingsCollectionViewModel"/> Klasse.
        /// </summary>
        /// <param name="getItemsFunction">Funktion zum Abruf der CollectionItems.</param>
        public ToolGroupBendingsCollectionViewModel(Func<ICollection<IToolGroupBending>> getItemsFunction)
            : this()
        {
            // The item source is supplied by the caller and is read later by the base class.
            this.GetItemsFunction = getItemsFunction;
        }

        /// <summary>
        /// Erzeugt ein neues CollectionItemViewModel.
        /// </summary>
        /// <returns>Neues CollectionItemViewModel.</returns>
        protected override CollectionItemViewModel<IToolGroupBending> CreateItemViewModel()
        {
            // Each bending group row is wrapped in a ToolGroupBendingViewModel.
            return new ToolGroupBendingViewModel();
        }

        /// <summary>
        /// Sortiert die Items.
        /// </summary>
        /// <param name="items">zu sortierende Items.</param>
        protected override IEnumerable<IToolGroupBending> PreOrderItems(IEnumerable<IToolGroupBending> items)
        {
            // Rows are ordered by sheet name with an alphanumeric comparer before being shown, so
            // every item needs a non-null Sheet.
            return items.OrderBy(item =>
            {
                return item.Sheet.Name;
            }, new AlphaNumericComparer());
        }
    }
}
