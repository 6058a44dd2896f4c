using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
   /// <summary>
   /// Formula list of a material. GetItemsFunction supplies the formulas shown.
   /// </summary>
   public class MaterialFormulariesCollectionViewModel : FormulariesCollectionViewModel
   {
      #region constructors

      public MaterialFormulariesCollectionViewModel() :
         base()
      {
      }

      public MaterialFormulariesCollectionViewModel(Func<ICollection<IFormulary>> getItemsFunction) :
         this()
      {
         GetItemsFunction = getItemsFunction;
      }

      #endregion

      #region non-public methods

      /// <summary>
      /// The formula is not created here; publishing the event lets the receiver create it once the
      /// material is in the repository context.
      /// </summary>
      protected override void AddItem()
      {
         if (CanAddItem())
         {
            // In this situation we have to create the formulary after creation of the
            // new material, because the new material will be added to the repository's
            // context in this commit:
            EventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(Infrastructure.Constants.FormularyAssignment.Material));
         }
      }

      #endregion
   }
}
