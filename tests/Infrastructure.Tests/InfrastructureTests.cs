/*
 * Checks infrastructure helpers one behaviour at a time: length conversion and parsing under
 * German number format, sorting by embedded numbers, gathering errors from a view model and its
 * child, the German name-check texts, formula parsing and evaluation, and message formatting. The
 * length test changes the thread culture and restores it in finally, and the assembly attribute
 * runs these tests one after another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors;
using Melradex.Software.Shared.Cad.Common.Comparer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Tests
{
    public class InfrastructureTests
    {
        [Fact]
        public void LengthShownInInchParsesBackToMillimetre()
        {
            // Restored in finally even when an assertion throws, so later tests on this thread do
            // not see a comma as the decimal separator.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 25.4 mm is 1 inch, and three decimals in de-DE give 1,000 followed by the unit.
                var text = PhysicalValue.ConvertFromSystemToDisplayValue(25.4, PhysicalUnit.Inch, 3);
                Assert.Equal("1,000 in", text);

                double systemValue;
                // The suffix in the text decides the unit, so 1,000 in converts back to 25.4 mm.
                Assert.True(PhysicalValue.TryParse(text, PhysicalUnit.SystemLengthUnit, out systemValue));
                Assert.Equal(25.4, systemValue, 10);

                // Text without a unit is in the given unit; a unit of another kind is refused.
                PhysicalValue typed;
                // A bare number takes the given unit: 2.5 × 25.4 = 63.5 mm.
                Assert.True(PhysicalValue.TryParse("2,5", PhysicalUnit.Inch, out typed));
                Assert.Equal(63.5, typed.SystemValue, 10);
                Assert.False(PhysicalValue.TryParse("90°", PhysicalUnit.SystemLengthUnit, out systemValue));
                Assert.False(PhysicalValue.TryParse("abc mm", PhysicalUnit.SystemLengthUnit, out systemValue));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NumberedNamesSortByTheirValue()
        {
            // Expected order: null first, case ignored (item3 between Item2 and Item10), digit
            // runs compared by value, so 2 comes before 10.
            var names = new List<string> { "Item10", "item3", null, "Item2", "S10", "S2" };
            names.Sort(new AlphaNumericComparer());

            Assert.Equal(new[] { null, "Item2", "item3", "Item10", "S2", "S10" }, names);
        }

        [Fact]
        public void ErrorBehaviorCollectsOwnAndChildErrors()
        {
            var behavior = new DataErrorInfoBehavior();
            var changed = new List<string>();
            behavior.ErrorChanged += (sender, args) => changed.Add(args.PropertyName);
            var child = new Child();

            // Registering a property must not call its getter.
            behavior.Add(() => Throwing);
            // The expression only names the property the child's errors appear under;
            // ChildProperty returns null, so the child is passed separately.
            behavior.Add(child, () => ChildProperty);
            Assert.False(behavior.HasError);
            Assert.Equal(string.Empty, behavior.Error);

            // Raises PropertyChanged for Error, which the behaviour must follow for HasError and
            // the indexer to see the child's text.
            child.SetError("Der Name fehlt.");
            behavior.SetError(() => Throwing, "Falsch.");
            Assert.True(behavior.HasError);
            Assert.Equal("Der Name fehlt.", behavior["ChildProperty"]);
            Assert.Contains("Falsch.", behavior.Error);

            child.SetError(string.Empty);
            behavior.SetError("Throwing", string.Empty);
            Assert.False(behavior.HasError);
            Assert.Equal(string.Empty, behavior.Error);
            // Each change raises ErrorChanged once, under the registered name, in the order made.
            Assert.Equal(new[] { "ChildProperty", "Throwing", "ChildProperty", "Throwing" }, changed);
        }

        [Fact]
        public void NameChecksGiveGermanMessages()
        {
            string message;
            Assert.False(CheckHelper.CheckNoEmptyString(string.Empty, out message));
            Assert.Equal("Der Text darf nicht leer sein.", message);
            Assert.False(CheckHelper.CheckNoWhitespacesOnly("   ", out message));
            Assert.NotEmpty(message);
            Assert.False(CheckHelper.CheckNoControlCharcters("a\tb", out message));
            Assert.NotEmpty(message);
            Assert.True(CheckHelper.CheckNoControlCharcters("Blech 2", out message));
            Assert.Equal(string.Empty, message);
        }

        [Fact]
        public void FormulasParseAndEvaluateWithTheirVariables()
        {
            var evaluator = new FormularyEvalulator();
            string error;
            double result;

            Assert.True(evaluator.TryParse("0.5*s + Math.Sqrt(r) - w/180 + o", out error));
            Assert.Equal(string.Empty, error);
            // Evaluation takes its own formula text and four values, not the parsed formula; here
            // the result is 5.
            Assert.True(evaluator.TryEvalulate("1/2*t + r", 4, 90, 2, 0, out result, out error));
            Assert.Equal(string.Empty, error);
            Assert.Equal(5, result, 10);

            Assert.False(evaluator.TryParse("2*(r", out error));
            Assert.NotEmpty(error);
            Assert.False(evaluator.TryParse("2*x", out error));
            Assert.Contains("'x'", error);
            // A null last value leaves o unset, so a formula using o fails and names it.
            Assert.False(evaluator.TryEvalulate("o*2", 2, 90, 2, null, out result, out error));
            Assert.Contains("'o'", error);
        }

        [Fact]
        public void MessagesAreFormattedOnlyWithArguments()
        {
            // Without arguments the placeholder is kept; with one it is filled in, giving Kopie
            // von Stahl.
            Assert.Equal("Kopie von {0}", Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}"));
            Assert.Equal("Kopie von Stahl", new LocalizationService().GetLocalizedMelradexMessage(60635, "Kopie von {0}", "Stahl"));
        }

        /// <summary>
        /// Throws on any read, so the test fails if the behaviour ever evaluates the property.
        /// </summary>
        private string Throwing
        {
            get { throw new InvalidOperationException(); }
        }

        private Child ChildProperty
        {
            get { return null; }
        }

        private class Child : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public string Error { get; private set; } = string.Empty;

            public string this[string columnName] => Error;

            public void SetError(string error)
            {
                Error = error;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Error"));
            }
        }
    }
}
