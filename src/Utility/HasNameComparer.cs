/*
 * Orders IHasName items by Name, using an AlphaNumericComparer created once for each comparer
 * instance.
 */
using System.Collections.Generic;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class HasNameComparer : IComparer<IHasName>
    {
        private readonly IComparer<string> nameComparer;

        public HasNameComparer()
        {
            nameComparer = new AlphaNumericComparer();
        }

        #region Implementation of IComparer<IHasName>



        public int Compare(IHasName name1, IHasName name2)
        {

            // Both arguments must be non-null, since their Name is read directly.
            return nameComparer.Compare(name1.Name, name2.Name);
            
        }
        #endregion
    }
}
