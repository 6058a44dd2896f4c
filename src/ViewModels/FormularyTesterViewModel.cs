/*
 * Backs a formula tester form: the user enters a formula and four numeric inputs as text, and a
 * command evaluates the formula through the IFormularyEvalulator from the service locator and
 * shows the rounded result. Each input keeps a parsed nullable double, which goes to the
 * evaluator, and the text shown, which is normalized after a successful parse. Validation errors
 * live in one dictionary keyed by property name. SetError updates it and raises StatusMessage, and
 * Error joins its entries. The command is enabled only when a formula is present and no entry
 * except Result holds an error. Formulas are shown with the culture's decimal separator and
 * converted to "." before parsing or evaluation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels
{
   public class FormularyTesterViewModel : ViewModelBase, IDataErrorInfo
   {
      #region non-public data

      /// <summary>
      /// Parsed values handed to the evaluator; null after empty or unparseable input, which also
      /// leaves an error entry that disables the test command.
      /// </summary>
      private double? radius;
      private double? thickness;
      private double? inclusiveAngle;
      private double? offset;
      /// <summary>
      /// Text shown in the input boxes; keeps the raw text after a failed parse so the user can
      /// correct it.
      /// </summary>
      private string userInterfaceRadius;
      private string userInterfaceThickness;
      private string userInterfaceInclusiveAngle;
      private string userInterfaceOffset;
      /// <summary>
      /// Holds the formula in display form between setter calls, because the setter converts it
      /// back at its end.
      /// </summary>
      private string testFormulary = string.Empty;
      private string result = string.Empty;
      private DelegateCommand formularyTestCommand;
      /// <summary>
      /// Keys must match the names PropertySupport extracts, because SetError and the indexer look
      /// entries up by those names; a name without a key is never recorded as an error.
      /// </summary>
      private readonly Dictionary<string, string> errorDictionary =
         new Dictionary<string, string>
            {
               { "Radius", NoError },
               { "Thickness", NoError },
               { "InclusiveAngle", NoError },
               { "Offset", NoError },
               { "Result", NoError },
               { "TestFormula", NoError }
            };

      #endregion

      #region constructors

      /// <summary>
      /// Fields are set directly, bypassing validation, so every error entry starts empty; the
      /// command starts disabled only because the formula is empty.
      /// </summary>
      public FormularyTesterViewModel()
      {
         // Default values
         radius = 2.0;
         thickness = 2.0;
         offset = 0.0;
         inclusiveAngle = 90.0;

         // Formatting with the current culture makes the initial text match what
         // ValidateParserInputValue compares against; 2.0 shows as "2".
         userInterfaceRadius = radius.Value.ToString(CurrentCultureInfo);
         userInterfaceThickness = thickness.Value.ToString(CurrentCultureInfo);
         userInterfaceOffset = offset.Value.ToString(CurrentCultureInfo);
         userInterfaceInclusiveAngle = inclusiveAngle.Value.ToString(CurrentCultureInfo);

         formularyTestCommand = new DelegateCommand(TestFormulary, CanTestFormulary);
      }

      #endregion

      #region public members

      #region public properties

      public string StatusMessage
      {
         get
         {
            return Error;
         }
      }

      public string TestFormula
      {
         get
         {
            return ConvertToDisplayFormulary(testFormulary);
         }
         set
         {
            // The comparison is against the stored display form, so entering the same displayed
            // text again does nothing.
            if (!testFormulary.Equals(value, StringComparison.Ordinal))
            {
               var propertyName = PropertySupport.ExtractPropertyName(() => TestFormula);
               testFormulary = ConvertToSystemFormulary(value);
               SetError(propertyName, NoError);
               // Clearing the Result error and text first means an old evaluation never stays
               // visible next to an edited formula.
               SetError(PropertySupport.ExtractPropertyName(() => Result), NoError);
               Result = string.Empty;

               if (!string.IsNullOrEmpty(testFormulary))
               {
                  var errorMessage = string.Empty;
                  // The return value of TryParse is ignored; only the error message counts, and an
                  // empty message clears the error through SetError.
                  ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryParse(testFormulary, out errorMessage);
                  SetError(propertyName, errorMessage);
               }
               // Raised after the error update so CanTestFormulary sees the new parse state.
               formularyTestCommand.RaiseCanExecuteChanged();
               // Example: with a comma decimal separator, "2,5+1" is parsed as "2.5+1" and stored
               // again as "2,5+1".
               testFormulary = ConvertToDisplayFormulary(testFormulary);
               OnPropertyChanged(propertyName);
            }
         }
      }

      public string Radius
      {
         get
         {
            return userInterfaceRadius;
         }
         set
         {
            // Notifies only when the entered text differs from the old value's formatting, while
            // the out parameters overwrite the field and the display text in every case; with an
            // old radius of 2.0 and input "2" no notification is raised.
            if (!ValidateParserInputValue(() => Radius, radius, value, "Radius", out radius, out userInterfaceRadius))
            {
               OnPropertyChanged(PropertySupport.ExtractPropertyName(() => Radius));
            }
         }
      }

      public string Thickness
      {
         get
         {
            return userInterfaceThickness;
         }
         set
         {
            // Same pattern as Radius; the fourth argument is the field label inserted into the
            // error message.
            if (!ValidateParserInputValue(() => Thickness, thickness, value, "Blechdicke", out thickness, out userInterfaceThickness))
            {
               OnPropertyChanged(PropertySupport.ExtractPropertyName(() => Thickness));
            }
         }
      }

      public string InclusiveAngle
      {
         get
         {
            return userInterfaceInclusiveAngle;
         }
         set
         {
            if (!ValidateParserInputValue(() => InclusiveAngle, inclusiveAngle, value, "Öffnungswinkel", out inclusiveAngle, out userInterfaceInclusiveAngle))
            {
               OnPropertyChanged(PropertySupport.ExtractPropertyName(() => InclusiveAngle));
            }
         }
      }

      public string Offset
      {
         get
         {
            return userInterfaceOffset;
         }
         set
         {
            if (!ValidateParserInputValue(() => Offset, offset, value, "Versatz", out offset, out userInterfaceOffset))
            {
               OnPropertyChanged(PropertySupport.ExtractPropertyName(() => Offset));
            }
         }
      }

      public string Result
      {
         get
         {
            return result;
         }
         // TestFormulary bypasses this setter and writes the backing field directly.
         protected set
         {
            if (!string.Equals(result, value, StringComparison.Ordinal))
            {
               result = value;
               OnPropertyChanged(PropertySupport.ExtractPropertyName(() => Result));
            }
         }
      }

      public ICommand FormularyTestCommand
      {
         get
         {
            return formularyTestCommand;
         }
      }

      #endregion

      #region public methods

      #region implementation of IDataErrorInfo

      /// <summary>
      /// Each non-empty message is followed by Environment.NewLine, so a single error yields the
      /// message plus a trailing newline; the result is empty when no entry holds text.
      /// </summary>
      public string Error
      {
         get
         {
            var error = string.Empty;
            foreach (var item in errorDictionary)
            {
               if (!string.IsNullOrEmpty(this[item.Key]))
               {
                  error = error + this[item.Key] + Environment.NewLine;
               }
            }
            return error;
         }
      }

      /// <summary>
      /// Names without an entry yield an empty string, which means no error for that binding.
      /// </summary>
      public string this[string columnName]
      {
         get
         {
            var result = string.Empty;
            if (errorDictionary.ContainsKey(columnName))
            {
               result = errorDictionary[columnName];
            }
            return result;
         }
      }

      #endregion

      #endregion

      #endregion

      #region non-public stuff

      private static string NoError
      {
         get
         {
            return string.Empty;
         }
      }

      /// <summary>
      /// Read on each access, so formatting follows the culture at the time of the call, not at
      /// construction.
      /// </summary>
      private static CultureInfo CurrentCultureInfo
      {
         get
         {
            return CultureInfo.CurrentCulture;
         }
      }

      #region non-public methods

      /// <summary>
      /// Replaces every occurrence of the culture's decimal separator with "."; when the separator
      /// is "." both conversions leave the text unchanged.
      /// </summary>
      private static string ConvertToSystemFormulary(string formulary)
      {
         var systemFormulary = formulary;
         var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
         systemFormulary = systemFormulary.Replace(decimalSeparator, ".");
         return systemFormulary;
      }

      private static string ConvertToDisplayFormulary(string formulary)
      {
         var displayFormulary = formulary;
         var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
         displayFormulary = displayFormulary.Replace(".", decimalSeparator);
         return displayFormulary;
      }

      /// <summary>
      /// Returns true when the new text equals the old value formatted in the current culture;
      /// callers raise PropertyChanged only on false. Empty or unparseable text sets the result to
      /// null and records the localized message, while parseable text sets the number and formats
      /// the display text again from it.
      /// </summary>
      private bool ValidateParserInputValue(System.Linq.Expressions.Expression<Func<string>> propertyExpression, double? oldInputValue, string newInputValue, string inputValueErrorMessageName, out double? result, out string userInterfaceResult)
      {
         var propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
         result = null;
         userInterfaceResult = newInputValue;
         SetError(propertyName, NoError);

         var oldOutputValue = string.Empty;
         if (oldInputValue != null)
         {
            oldOutputValue = oldInputValue.Value.ToString(CurrentCultureInfo);
         }
         // Computed before parsing; a null old value compares as the empty string.
         var inputValueIsUnchanged = oldOutputValue.Equals(newInputValue, StringComparison.Ordinal);

         double newOutputValue;
         if (string.IsNullOrEmpty(newInputValue))
         {
            result = null;
            SetError(propertyName, Localization.GetLocalizedMelradexMessage(60769, "Bitte geben Sie für den {0} einen korrekten Zahlenwert ein.", inputValueErrorMessageName));
         }
         else if (PhysicalValue.TryParseStringToDouble(newInputValue, out newOutputValue))
         {
            result = newOutputValue;
            // Normalizes the text, so the box shows how the number formats, not how it was typed.
            userInterfaceResult = newOutputValue.ToString(CurrentCultureInfo);
         }
         else
         {
            result = null;
            SetError(propertyName, Localization.GetLocalizedMelradexMessage(60769, "Bitte geben Sie für den {0} einen korrekten Zahlenwert ein.", inputValueErrorMessageName));
         }

         // Any input change can enable or disable the test.
         formularyTestCommand.RaiseCanExecuteChanged();

         return inputValueIsUnchanged;
      }

      /// <summary>
      /// Unknown names only raise the StatusMessage notification; non-empty messages are wrapped in
      /// the localized template naming the formula tester, whichever property they belong to.
      /// </summary>
      private void SetError(string propertyName, string errorMessage)
      {
         if (errorDictionary.ContainsKey(propertyName))
         {
            if (string.IsNullOrEmpty(errorMessage))
            {
               errorDictionary[propertyName] = NoError;
            }
            else
            {
               errorDictionary[propertyName] = Localization.GetLocalizedMelradexMessage(60770, "In der {0} ist folgender Fehler aufgetreten: {1}", Localization.GetLocalizedMelradexMessage(60782, "Formel des Formeltesters"), errorMessage);
            }
         }

         // Raised even when nothing changed, which keeps the status text in step with the
         // dictionary.
         OnPropertyChanged(PropertySupport.ExtractPropertyName(() => StatusMessage));
      }

      private bool CanTestFormulary()
      {
         if (string.IsNullOrEmpty(TestFormula))
         {
            return false;
         }
         else
         {
            foreach (var item in errorDictionary)
            {
               // The Result entry is skipped so that a failed evaluation does not disable the
               // command.
               if (string.Compare(item.Key, PropertySupport.ExtractPropertyName(() => Result), StringComparison.Ordinal) != 0)
               {
                  if (!string.IsNullOrEmpty(item.Value))
                  {
                     return false;
                  }
               }
            }
            return true;
         }
      }

      private void TestFormulary()
      {
         // Checked again because Execute can be invoked without CanExecute being queried first.
         if (CanTestFormulary())
         {
            var propertyName = PropertySupport.ExtractPropertyName(() => Result);
            SetError(propertyName, NoError);

            // Check whether entered formula is valid and calculate the test
            var userDefinedFormulary = ConvertToSystemFormulary(TestFormula);

            double newOutputValue;
            string errorMessage;

            // Nullable inputs are passed as they are; CanTestFormulary has already ruled out
            // nulls, since each null value comes with an error entry.
            ServiceLocator.Current.GetInstance<IFormularyEvalulator>().TryEvalulate(userDefinedFormulary, radius, inclusiveAngle, thickness, offset, out newOutputValue, out errorMessage);

            // Only an exactly empty message counts as success; a null message is treated as
            // failure.
            var success = (errorMessage == string.Empty);

            // Runden auf 6 Nachkommastellen
            if (success)
            {
               // Example: 3.14159265 becomes 3.141593.
               newOutputValue = Math.Round(newOutputValue, 6, MidpointRounding.AwayFromZero);
            }

            // The backing field is written directly, so Result change notification comes from the
            // OnPropertyChanged call below. On failure no result is shown, only the error.
            result = success ? newOutputValue.ToString(CurrentCultureInfo) : string.Empty;
            if (success)
            {
               SetError(propertyName, NoError);
            }
            else
            {
               SetError(propertyName, errorMessage);
            }

            // This notification covers the directly written backing field.
            OnPropertyChanged(propertyName);
         }
      }

      #endregion

      #endregion
   }
}
