/*
 * Shows a string-collection property as one editable text and writes edited text back as a set of
 * strings. Reading joins the items with "; ". Writing splits on ';', trims each piece and drops
 * empty and repeated ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    public class SplitJoinStringPropertyViewModel : StringPropertyViewModel
    {
        #region Constants

        private const char Separator = ';';
        private const char SeparatorExtension = ' ';

        #endregion

        #region Constructors
        public SplitJoinStringPropertyViewModel()
        {
        }
        #endregion

        #region Begin Properties

        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(IEnumerable<string>);
            }
        }

        #endregion End Properties

        #region Methods

        protected override string GetConvertedPropertyValue()
        {
            var values = GetPropertyValue<IEnumerable<string>>().ToArray();

            string value = values.Length > 0 ? values[0] : string.Empty;

            for (int i = 1; i < values.Length; i++)
            {
                // Example: the items A, B and C become "A; B; C"; an empty collection gives an
                // empty string.
                value = string.Format("{0}{1}{2}{3}", value, Separator, SeparatorExtension, values[i]);
            }

            return value;
        }

        protected override void SetConvertedPropertyValue()
        {
            var tempNamesList = GetPropertyValue<IEnumerable<string>>();

            var setList = new HashSet<string>();
            
            // Example: " A;;B ; A" is stored as the set {A, B}; the HashSet drops the repeat, and
            // its items have no guaranteed order.
            var newValues = Value.Split(Separator);
            if (newValues != null && newValues.Length > 0)
            {
                for (int i = 0; i < newValues.Length; i++)
                {
                    newValues[i] = newValues[i].Trim();

                    if (!string.IsNullOrEmpty(newValues[i]))
                    {
                        setList.Add(newValues[i]);
                    }
                }
            }

            SetPropertyValue(setList);
        }

        /// <summary>
        /// Returns the base result unchanged and passes its message through.
        /// </summary>
        protected override bool Validate(out string message)
        {
            bool isValid = false;

            if (base.Validate(out message))
            {
                isValid = true;
            }

            return isValid;
        }

        #endregion
    }
}
