/*
 * Supplies the item factory for formulary collections: each item view model that the
 * ItemsCollectionViewModel<IFormulary> base requests is a new FormularyViewModel, while derived
 * classes set GetItemsFunction and decide how items are added.
 */
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
   public abstract class FormulariesCollectionViewModel : ItemsCollectionViewModel<IFormulary>
   {
      #region constructors

      public FormulariesCollectionViewModel()
      {
      }

      #endregion

      #region non-public methods

      protected override CollectionItemViewModel<IFormulary> CreateItemViewModel()
      {
         return new FormularyViewModel();
      }

      #endregion
   }
}
