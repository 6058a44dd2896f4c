/*
 * Holds a property value as editable text and keeps it in step with the underlying model. Setting
 * Value validates the text. On success it writes the converted value to the property and then
 * displays the value read back; on failure it records the validation message. Subclasses change
 * the stored type by overriding SupportedPropertyType, Validate and the two conversion methods.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties
{
    using System;
    using System.Linq;

    using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
    using Melradex.Software.Shared.Cad.Common.Comparer;

    public class StringPropertyViewModel : PropertyViewModel, IComparable
    {
        private string value;

        public StringPropertyViewModel()
        {
        }

        public virtual string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // Text that is unchanged under a current-culture comparison does nothing, so it
                // triggers neither validation nor a change notification.
                if (!string.Equals(this.value, value, StringComparison.CurrentCulture))
                {
                    this.value = value;

                    string message;
                    if (this.Validate(out message))
                    {
                        this.SetConvertedPropertyValue();

                        // After a successful write, the error shown is the one the parent reports
                        // for this property name, not the local validation message.
                        this.Error = this.Parent[Property.Name];
                        // Replaces the typed text with the value read back from the model. It is
                        // assigned to the field, so the setter does not run again. With trimming
                        // on, " abc " becomes "abc".
                        this.value = this.GetConvertedPropertyValue();
                    }
                    else
                    {
                        // On failure the typed text stays in Value and the model is not written.
                        this.Error = message;
                    }

                    this.OnPropertyChanged(() => this.Value);
                }
            }
        }

        public StringCharacteristics AllowedStringCharacteristics { get; set; }

        public StringAutoCorrectionModes AutoCorrectionModes { get; set; }

        protected override Type SupportedPropertyType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Compares the displayed texts alphanumerically; a null obj throws when ToString is called
        /// on it.
        /// </summary>
        public int CompareTo(object obj)
        {
            return AlphaNumericComparer.Comparer(this.ToString(), obj.ToString());
        }

        public override string ToString()
        {
            return this.Value;
        }

        protected override bool Validate(out string message)
        {
            message = string.Empty;
            // The checks run in this fixed order. Once one of them leaves a message, the later
            // ones are skipped, so only the first failing rule is reported.
            if (this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.NoEmptyString))
            {
                CheckHelper.CheckNoEmptyString(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.NoWhitespacesOnly))
            {
                CheckHelper.CheckNoWhitespacesOnly(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.NoLeadingOrTrailingWhitespaces))
            {
                CheckHelper.CheckNoLeadingOrTrailingWhitespaces(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.NoWhitespaces))
            {
                CheckHelper.CheckNoWhitespaces(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.NoControlCharacters))
            {
                CheckHelper.CheckNoControlCharcters(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.ValidFileName))
            {
                CheckHelper.CheckValidFileName(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.ValidPathName))
            {
                CheckHelper.CheckValidPathName(this.Value, out message);
            }

            if (string.IsNullOrEmpty(message) && this.AllowedStringCharacteristics.HasFlag(StringCharacteristics.ValidFullFileName))
            {
                CheckHelper.CheckValidFullFileName(this.Value, out message);
            }

            return string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// Loads the value from the model straight into the field, bypassing validation and
        /// auto-correction.
        /// </summary>
        protected override void SetPropertyFromParent()
        {
            this.value = this.GetConvertedPropertyValue();
            this.OnPropertyChanged(() => this.Value);
        }

        protected virtual string GetConvertedPropertyValue()
        {
            return this.GetPropertyValue<string>();
        }

        protected virtual void SetConvertedPropertyValue()
        {
            this.SetPropertyValue(GetAutoCorrectedValue(this.Value, this.AutoCorrectionModes));
        }

        /// <summary>
        /// Trimming runs before control characters are removed. A null oldValue is returned
        /// unchanged when no mode is set, but it throws when trimming is on.
        /// </summary>
        protected static string GetAutoCorrectedValue(string oldValue, StringAutoCorrectionModes autoCorrectionModes)
        {
            var result = oldValue;
            if (autoCorrectionModes.HasFlag(StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces))
            {
                result = result.Trim();
            }

            if (autoCorrectionModes.HasFlag(StringAutoCorrectionModes.RemoveControlCharacters))
            {
                // Characters are dropped rather than replaced, so "A\tB" becomes "AB".
                result = new string(result.Where(c => !char.IsControl(c) && (!char.IsSeparator(c) || char.IsWhiteSpace(c)))
                                                .ToArray());
            }

            return result;
        }
    }
}
