/*
 * Checks and computes the bending formulas of a formulary. TryParse only compiles the text to find
 * unknown names and syntax errors. TryEvalulate also requires a value for every variable the
 * formula uses and returns the computed number. Both go through one private routine, which turns
 * each expected failure into a German message and returns false.
 */
using System;
using System.Linq;
using DynamicExpresso;
using DynamicExpresso.Exceptions;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure
{
    /// <summary>
    /// Parses and evaluates formulas with DynamicExpresso. A formula is an arithmetic expression
    /// with "." as decimal point, the variables r (radius), s and t (thickness), w (inclusive angle
    /// in degrees) and o (offset), and the functions of Math, e.g. "Math.Sqrt(r) + 0.5*s". Every
    /// number is a double, so "1/2" is 0.5.
    /// </summary>
    public class FormularyEvalulator : IFormularyEvalulator
    {
        public bool TryParse(string formula, out string errorMessage)
        {
            double result;
            return TryEvalulate(formula, null, null, null, null, false, out result, out errorMessage);
        }

        public bool TryEvalulate(string formula, double? radius, double? inclusiveAngle, double? thickness, double? offset, out double result, out string errorMessage)
        {
            return TryEvalulate(formula, radius, inclusiveAngle, thickness, offset, true, out result, out errorMessage);
        }

        private static bool TryEvalulate(string formula, double? radius, double? inclusiveAngle, double? thickness, double? offset, bool evaluate, out double result, out string errorMessage)
        {
            result = 0;
            // The letters s and t both take the thickness, so either may be used for it.
            var values = new[] { Tuple.Create("r", radius), Tuple.Create("s", thickness), Tuple.Create("t", thickness), Tuple.Create("w", inclusiveAngle), Tuple.Create("o", offset) };
            var interpreter = new Interpreter().SetDefaultNumberType(DefaultNumberType.Double);
            try
            {
                // All five names are declared as double parameters whether or not a value is
                // given, so parsing alone never fails on a known variable name.
                var lambda = interpreter.Parse(formula ?? string.Empty, values.Select(value => new Parameter(value.Item1, typeof(double))).ToArray());
                if (evaluate)
                {
                    // UsedParameters holds only the variables the formula references, so a missing
                    // value matters only when it is used. For example, "r*2" with no radius fails
                    // naming 'r', while "s*2" succeeds without a radius.
                    var missing = lambda.UsedParameters.FirstOrDefault(parameter => values.First(value => value.Item1 == parameter.Name).Item2 == null);
                    if (missing != null)
                    {
                        errorMessage = string.Format("Für die Variable '{0}' ist kein Wert angegeben.", missing.Name);
                        return false;
                    }

                    // Unused variables get 0 to complete the argument list; since the formula does
                    // not reference them, they cannot change the result.
                    result = System.Convert.ToDouble(lambda.Invoke(values.Select(value => new Parameter(value.Item1, value.Item2 ?? 0d)).ToArray()));
                }

                errorMessage = string.Empty;
                return true;
            }
            catch (UnknownIdentifierException exception)
            {
                // This catch must come before the ParseException one, because
                // UnknownIdentifierException derives from ParseException.
                errorMessage = string.Format("Unbekannter Name '{0}'; erlaubt sind r, s, t, w und o.", exception.Identifier);
            }
            catch (ParseException exception)
            {
                // The parser's character index counts from zero, so adding one reports the
                // position counted from one.
                errorMessage = string.Format("Die Formel ist an Position {0} fehlerhaft.", exception.Position + 1);
            }
            catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException || exception is ArithmeticException)
            {
                errorMessage = "Die Formel ergibt keine Zahl.";
            }

            return false;
        }
    }
}
