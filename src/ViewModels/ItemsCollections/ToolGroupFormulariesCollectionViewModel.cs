using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

using System;
using System.Collections.Generic;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections
{
   /// <summary>
   /// Formula list of a tool group. GetItemsFunction supplies the formulas shown.
   /// </summary>
   public class ToolGroupFormulariesCollectionViewModel : FormulariesCollectionViewModel
   {
      #region constructors

      public ToolGroupFormulariesCollectionViewModel() : base()
      {
      }

      public ToolGroupFormulariesCollectionViewModel(Func<ICollection<IFormulary>> getItemsFunction) :
         this()
      {
         GetItemsFunction = getItemsFunction;
      }

      #endregion

      #region non-public methods

      /// <summary>
      /// The formula is not created here; publishing the event lets the receiver create it once the
      /// tool group is in the repository context.
      /// </summary>
      protected override void AddItem()
      {
         if (CanAddItem())
         {
            // In this situation we have to create the formulary after creation of the
            // new tool group, because the new tool group will be added to the repository's
            // context in this commit:
            EventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(Infrastructure.Constants.FormularyAssignment.ToolGroupCombination));
         }
      }

      #endregion
   }
}
