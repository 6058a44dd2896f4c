/*
 * Validates a name so that it cannot match any entry in a set of forbidden names, in addition to
 * the string checks inherited from the base.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System.Collections.Generic;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;

    public class NamePropertyViewModel : StringPropertyViewModel
    {
        /// <summary>
        /// Null until SetNames is called; while it is null, every name that passes the string
        /// checks is accepted.
        /// </summary>
        private HashSet<string> forbiddenNames;

        public NamePropertyViewModel()
        {
        }

        /// <summary>
        /// Replaces any earlier set instead of adding to it. Entries that the current culture
        /// treats as equal collapse into a single entry.
        /// </summary>
        public void SetNames(IEnumerable<string> forbiddenNames)
        {
            this.forbiddenNames = new HashSet<string>(new NameComparer());
            this.forbiddenNames.UnionWith(forbiddenNames);
        }

        protected override bool Validate(out string message)
        {
            var result = false;

            if (base.Validate(out message))
            {
                if (this.forbiddenNames != null)
                {
                    // The candidate is auto-corrected first, so with trimming on, " Part " is
                    // checked as "Part" and rejected if "Part" is forbidden.
                    if (this.forbiddenNames.Contains(GetAutoCorrectedValue(this.Value, this.AutoCorrectionModes)))
                    {
                        result = false;
                        message = Localization.GetLocalizedMelradexMessage(60663, "Der Name ist bereits in der Datenbank vorhanden. Bitte vergeben Sie einen neuen Namen. ");
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Equality and hash both use the current culture, so names that are equal under culture
        /// rules are found.
        /// </summary>
        private class NameComparer : IEqualityComparer<string>
        {
            public bool Equals(string name1, string name2)
            {
                return string.Equals(name1, name2, System.StringComparison.CurrentCulture);
            }

            public int GetHashCode(string name)
            {
                return System.StringComparer.CurrentCulture.GetHashCode(name);
            }
        }
    }
}
