/*
 * Exercises the measurement editors, the sheet picker, default tool pairs and formularies as the
 * bound views and the navigator use them. Editors come from the navigator in add mode (Add) or
 * from a ShowItemEvent (Show). Prompts are fed by answers queued with Editor.Dialogs.Answer and
 * consumed in the order the commands ask. The texts shown are read back from
 * Editor.Dialogs.Messages. Numbers are typed and displayed with a decimal comma and unit (for
 * example "90,00°" and "2,00 mm"), and the saved values are checked after
 * Repository.RecreateInMemory. Machine-bending editors go through Bound, so their shorting table
 * exists before commands run.
 */
using System;
using System.Data;
using System.Linq;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
using Xunit;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    /// <summary>
    /// The measurement editors, the sheet picker, the default tool pair and
    /// the formulas, run as the bound views and the navigator run them.
    /// </summary>
    public class MeasurementJobTests : EditorTest
    {
        [Fact]
        public void ToolRelatedMeasurementsNeedTheirSheetKeepTheirReferencesAndASecondSetForThemIsRefused()
        {
            // The sheet and both groups exist before the loop, so each pass can choose the same
            // combination.
            Sheet("S2", 2, "Stahl");
            Editor.Saved(Editor.Repository.CreateToolPistonGroup("OW"));
            Editor.Saved(Editor.Repository.CreateToolDieGroup("UW"));

            // Pass 0 shows the missing-sheet error, then fills the set, applies it and returns to
            // the list. Pass 1 picks the same sheet and groups, so the open editor must report the
            // duplicate and block apply.
            for (var set = 0; set < 2; set++)
            {
                var editor = Add<ToolGroupBendingContentViewModel>("Werkzeugbezogen");
                if (set == 0)
                {
                    Assert.Equal("Das Blech muss festgelegt werden.", editor.SheetViewModel.Error);
                    Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
                }

                Choose(editor.SheetViewModel, "S2");
                // Choosing a sheet clears the error to an empty string, not null.
                Assert.Equal(string.Empty, editor.SheetViewModel.Error);
                Choose(editor.ToolPistonGroupViewModel, "OW");
                Choose(editor.ToolDieGroupViewModel, "UW");
                if (set == 0)
                {
                    Apply();
                    Editor.Navigate("Werkzeugbezogen");
                    Assert.IsType<ItemsCollectionContentViewModel>(Editor.Content);
                }
            }

            Assert.Contains("Für dieses Blech, diese Ober- und Unterwerkzeuggruppe sind bereits werkzeugbezogene Messwerte vorhanden.", Editor.Content.Error);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
            Editor.Repository.RecreateInMemory();
            // Only the set from pass 0 was stored, with its three references intact.
            var saved = Assert.Single(Editor.Repository.GetToolGroupBendings());
            Assert.Equal(new[] { "S2", "OW", "UW" }, new[] { saved.Sheet.Name, saved.ToolPistonGroup.Name, saved.ToolDieGroup.Name });
        }

        [Fact]
        public void AMeasurementAddedAndEditedInTheTableIsSaved()
        {
            var bending = ToolGroupBending();
            Editor.Saved(Editor.Repository.CreateToolGroupBendingMeasurements(bending, 45, 1.23456, 0.12345));
            var measurements = Show<IToolGroupBending, ToolGroupBendingContentViewModel>(bending).Measurements;
            // The two queued angles are consumed by the two add commands in order: 90 first, then
            // 60.
            Editor.Dialogs.Answer(90.0, 60.0);
            measurements.AddMeasurementCommand.Execute(null);
            measurements.AddMeasurementCommand.Execute(null);
            // Rows are keyed by their displayed angle text, so the lookups use "90,00°" and
            // "60,00°".
            var rows = measurements.Items.Cast<ToolGroupBendingMeasurementsViewModel>().ToDictionary(added => added.InclusiveAngle);
            var row = rows["90,00°"];
            // "kurz" on the 60° row still blocks apply after the 90° row's radius is corrected
            // from "zwei" to "2,5"; apply is enabled only once every row parses.
            rows["60,00°"].Shortening = "kurz";
            row.ProductionRadius = "zwei";
            row.ProductionRadius = "2,5";
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
            rows["60,00°"].Shortening = "0,5";
            row.Shortening = "1,5";
            Apply();

            Editor.Repository.RecreateInMemory();
            // Ordered by angle the saved rows are 45, 60 and 90, so saved[2] is the 90° row and
            // saved[0] the untouched one.
            var saved = Editor.Repository.GetToolGroupBendings().Single().ToolGroupBendingMeasurements.OrderBy(measurement => measurement.InclusiveAngle).ToArray();
            Assert.Equal(new[] { 45, 1.23456, 0.12345 }, new[] { saved[0].InclusiveAngle, saved[0].ProductionRadius, saved[0].Shortening });
            Assert.Equal(new[] { 90, 2.5, 1.5 }, new[] { saved[2].InclusiveAngle, saved[2].ProductionRadius, saved[2].Shortening });
        }

        [Fact]
        public void AnAngleIsAddedOnceExceptTwoHemsAndARowIsRemovedOnlyWhenSelectedAndConfirmedAndTakesItsErrorAlong()
        {
            var measurements = Show<IToolGroupBending, ToolGroupBendingContentViewModel>(ToolGroupBending()).Measurements;
            // Five answers: 90 is added, 0 added, the second 90 refused as a duplicate, a second 0
            // added (two hems are allowed), and a third 0 refused. The result sorts to 0, 0, 90.
            Editor.Dialogs.Answer(90.0, 0.0, 90.0, 0.0, 0.0);
            for (var input = 0; input < 5; input++)
            {
                measurements.AddMeasurementCommand.Execute(null);
            }

            Assert.Equal(new[] { "0,00°", "0,00°", "90,00°" }, measurements.Items.Select(row => ((ToolGroupBendingMeasurementsViewModel)row).InclusiveAngle));
            Assert.Contains("Der eingegebene Öffnungswinkel '90,00°' ist schon vorhanden!", Editor.Dialogs.Messages);
            Assert.Equal("Für Umschläge mit dem Öffnungswinkel 0° sind nur 2 Einträge erlaubt!", Editor.Dialogs.Messages.Last());

            // Without a row as parameter the remove command is disabled.
            Assert.False(measurements.RemoveSelectedMeasurementCommand.CanExecute(null));
            var ninety = measurements.Items.Last();
            ((ToolGroupBendingMeasurementsViewModel)ninety).Shortening = "kurz";
            // The first confirmation is answered no, so the row stays and the count remains 3. The
            // second is answered yes, so the row is removed and its parse error leaves with it.
            Editor.Dialogs.Answer(false, true);
            measurements.RemoveSelectedMeasurementCommand.Execute(ninety);
            Assert.Equal(3, measurements.Items.Count);
            measurements.RemoveSelectedMeasurementCommand.Execute(ninety);
            Assert.Equal("Soll die Zeile mit dem Öffnungswinkel '90,00°' wirklich gelöscht werden?", Editor.Dialogs.Messages.Last());
            Assert.Equal(2, measurements.Items.Count);
            Assert.Equal(string.Empty, Editor.Content.Error);

            ((ToolGroupBendingMeasurementsViewModel)measurements.Items.First()).Shortening = "kurz";
            Editor.Dialogs.Answer(true);
            Editor.Workspace.CancelCommand.Execute(null);
            Assert.Empty(measurements.Items);
            Assert.Equal(string.Empty, Editor.Content.Error);
        }

        [Fact]
        public void NewMachineRelatedMeasurementsSaveTheirShorteningTableAndASecondSetForTheSamePairIsRefused()
        {
            // A set for S2 on M1 already exists, so only the pair S2/M2 is free for the first new
            // set.
            MachineBending();
            Editor.Saved(Editor.Repository.CreateMachine("M2"));

            var editor = Bound(Add<MachineBendingContentViewModel>("Maschinenbezogen"));
            Choose(editor.SheetViewModel, "S2");
            Choose(editor.MachineViewModel, "M2");
            // The radius 2 is consumed by the add-radius command and the angle 90 by the add-angle
            // command; the new cell lies at row "90,00°", column "2,00 mm".
            Editor.Dialogs.Answer(2.0, 90.0);
            editor.ShorteningTable.AddShorteningRadiusCommand.Execute(null);
            editor.ShorteningTable.AddShorteningAngleCommand.Execute(null);
            Row(editor.ShorteningTable, "90,00°")["2,00 mm"] = "1,5";
            Apply();

            // S2 on M1 is the pair saved by MachineBending, so this second set is refused and
            // apply is blocked.
            editor = Bound(Add<MachineBendingContentViewModel>("Maschinenbezogen"));
            Choose(editor.SheetViewModel, "S2");
            Choose(editor.MachineViewModel, "M1");
            Assert.Contains("Für dieses Blech und diese Maschine sind bereits maschinenbezogene Messwerte vorhanden.", editor.Error);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));

            Editor.Repository.RecreateInMemory();
            Assert.Equal(2, Editor.Repository.GetMachineBendings().Count);
            // Cells prints angle/radius/shortening with invariant formatting, so 90°, 2 mm and 1.5
            // read "90/2/1.5".
            Assert.Equal(new[] { "90/2/1.5" }, Cells(Editor.Repository.GetMachineBendings().Single(set => set.Machine.Name == "M2")));
        }

        [Fact]
        public void TheShorteningTableTakesANewRadiusAngleAndCellsAndReplacesTheSavedCells()
        {
            var bending = MachineBending();
            // The saved cell (90°, radius 2, shortening 1) is shown formatted as "1,00 mm".
            Editor.Saved(Editor.Repository.CreateMachineBendingShortening(bending, 90, 2, 1));
            var table = ShowMachineBending(bending).ShorteningTable;
            Assert.Equal("1,00 mm", Row(table, "90,00°")["2,00 mm"]);

            Editor.Dialogs.Answer(3.0, 45.0);
            table.AddShorteningRadiusCommand.Execute(null);
            table.AddShorteningAngleCommand.Execute(null);
            // Column 0 holds the angle. Editing the 45° row to "30°" relabels it to "30,00°",
            // which is how the next line finds it.
            Row(table, "45,00°")[0] = "30°";
            Row(table, "30,00°")["3,00 mm"] = "0,8";
            // The typed "1,5" is shown back formatted with unit as "1,50 mm".
            Row(table, "90,00°")["2,00 mm"] = "1,5";
            Assert.Equal("1,50 mm", Row(table, "90,00°")["2,00 mm"]);
            Apply();

            Editor.Repository.RecreateInMemory();
            // The saved cells are replaced: the edited 90/2 cell and the new 30/3 cell remain, and
            // no cell is stored for the empty 45° position.
            Assert.Equal(new[] { "30/3/0.8", "90/2/1.5" }, Cells(Editor.Repository.GetMachineBendings().Single()));
        }

        [Fact]
        public void DuplicatesAreRefusedOrSortedWhenEditedUnparsableCellTextIsDroppedAndRemovingNeedsARowAndEditing()
        {
            var bending = MachineBending();
            Editor.Saved(Editor.Repository.CreateMachineBendingShortening(bending, 90, 2, 1));
            var editor = ShowMachineBending(bending);
            // Radius 2 and angle 90 already exist, so both are refused with their messages. The
            // table keeps its angle column and the single 2 mm column.
            Editor.Dialogs.Answer(2.0, 90.0);
            editor.ShorteningTable.AddShorteningRadiusCommand.Execute(null);
            editor.ShorteningTable.AddShorteningAngleCommand.Execute(null);
            Assert.Contains("Der eingegebene Biegeradius '2,00 mm' ist schon vorhanden!", Editor.Dialogs.Messages);
            Assert.Equal("Der eingegebene Öffnungswinkel '90,00°' ist schon vorhanden!", Editor.Dialogs.Messages.Last());
            Assert.Equal(2, editor.ShorteningTable.ShorteningDataTable.Columns.Count);

            // "1,5 x" does not parse; it raises no error, apply still succeeds, and after reload
            // no cell is stored at all, not even the former 90/2/1.
            Row(editor.ShorteningTable, "90,00°")["2,00 mm"] = "1,5 x";
            Assert.False(editor.HasError);
            Apply();
            Assert.Equal("Geänderte Daten übernommen.", Editor.Workspace.StatusMessage);
            Editor.Repository.RecreateInMemory();
            Assert.Empty(Cells(Editor.Repository.GetMachineBendings().Single()));

            var table = ShowMachineBending(Editor.Repository.GetMachineBendings().Single()).ShorteningTable;
            // Answers 90, 45 and 30 are added in turn; the 45 row is edited to 90 in between. A
            // duplicate made by editing is kept, and the rows stay sorted: 30, 90, 90.
            Editor.Dialogs.Answer(90.0, 45.0, 30.0);
            table.AddShorteningAngleCommand.Execute(null);
            table.AddShorteningAngleCommand.Execute(null);
            Row(table, "45,00°")[0] = "90°";
            table.AddShorteningAngleCommand.Execute(null);
            Assert.Equal(new[] { "30,00°", "90,00°", "90,00°" }, table.ShorteningDataTable.Rows.Cast<DataRow>().Select(row => row[0]));
            Assert.False(table.RemoveSelectedShorteningAngleCommand.CanExecute(null));
            var raised = 0;
            EventHandler handler = (sender, args) => raised++;
            // One handler counts both remove commands, so switching edit mode off must raise each
            // one's CanExecuteChanged once, giving 2.
            table.RemoveSelectedShorteningAngleCommand.CanExecuteChanged += handler;
            table.RemoveSelectedShorteningRadiusCommand.CanExecuteChanged += handler;
            Editor.EditState.IsEditingEnabled = false;
            Assert.Equal(2, raised);
            GC.KeepAlive(handler);
        }

        [Fact]
        public void AnOffsetIsAddedOnceSavedSortedWhenEditedToADuplicateAndRemovedForARowWhileEditing()
        {
            var zShortenings = ShowMachineBending(MachineBending()).ZShortenings;
            // The first 5 is added and given shortening 0,4; the second 5 is refused with the
            // duplicate-offset message.
            Editor.Dialogs.Answer(5.0, 5.0);
            zShortenings.AddOffsetCommand.Execute(null);
            ((ZShorteningViewModel)zShortenings.Items.Single()).Shortening = "0,4";
            zShortenings.AddOffsetCommand.Execute(null);
            Assert.Equal("Der eingegebene Versatz '5,00 mm' ist schon vorhanden!", Editor.Dialogs.Messages.Last());
            Apply();

            var reopened = ReopenedMachineBending();
            var saved = Assert.Single(reopened.Item.MachineBendingZShortenings);
            Assert.Equal(new[] { 5, 0.4 }, new[] { saved.Offset, saved.ZShortening });
            zShortenings = reopened.ZShortenings;
            // The queued yes confirms deleting the single offset row; after apply and reopening
            // none is left.
            Editor.Dialogs.Answer(true);
            zShortenings.RemoveSelectedOffsetCommand.Execute(zShortenings.Items.Single());
            Assert.Equal("Soll die Zeile mit dem Versatz '5,00 mm' wirklich gelöscht werden?", Editor.Dialogs.Messages.Last());
            Apply();
            reopened = ReopenedMachineBending();
            Assert.Empty(reopened.Item.MachineBendingZShortenings);

            zShortenings = reopened.ZShortenings;
            // 2 and 3 are added, then the last row (3) is edited to 2; the duplicate is kept and 4
            // is sorted in after it: 2, 2, 4.
            Editor.Dialogs.Answer(2.0, 3.0, 4.0);
            zShortenings.AddOffsetCommand.Execute(null);
            zShortenings.AddOffsetCommand.Execute(null);
            ((ZShorteningViewModel)zShortenings.Items.Last()).Offset = "2";
            zShortenings.AddOffsetCommand.Execute(null);
            Assert.Equal(new[] { "2,00 mm", "2,00 mm", "4,00 mm" }, zShortenings.Items.Select(row => ((ZShorteningViewModel)row).Offset));
            Assert.False(zShortenings.RemoveSelectedOffsetCommand.CanExecute(null));
            var raised = 0;
            EventHandler handler = (sender, args) => raised++;
            zShortenings.RemoveSelectedOffsetCommand.CanExecuteChanged += handler;
            // Turning edit mode off raises the remove command's CanExecuteChanged once.
            Editor.EditState.IsEditingEnabled = false;
            Assert.Equal(1, raised);
            GC.KeepAlive(handler);
        }

        [Fact]
        public void AProductionRadiusAngleIsAddedOnceSavedRemovedForARowWhenConfirmedAndSortedWhenEdited()
        {
            var radii = ShowMachineBending(MachineBending()).ProductionRadii;
            // The first 90 is added with radius 1,2; the second 90 is refused, so one row is saved
            // as 90/1.2.
            Editor.Dialogs.Answer(90.0, 90.0);
            radii.AddProductionRadiusCommand.Execute(null);
            ((ProductionRadiusViewModel)radii.Items.Single()).ProductionRadius = "1,2";
            radii.AddProductionRadiusCommand.Execute(null);
            Assert.Equal("Der eingegebene Öffnungswinkel '90,00°' ist schon vorhanden!", Editor.Dialogs.Messages.Last());
            Apply();

            var reopened = ReopenedMachineBending();
            var saved = Assert.Single(reopened.Item.MachineBendingProductionRadii);
            Assert.Equal(new[] { 90, 1.2 }, new[] { saved.InclusiveAngle, saved.ProductionRadius });
            radii = reopened.ProductionRadii;
            Editor.Dialogs.Answer(true);
            radii.RemoveSelectedProductionRadiusCommand.Execute(radii.Items.Single());
            Assert.Equal("Soll die Zeile mit dem Öffnungswinkel '90,00°' wirklich gelöscht werden?", Editor.Dialogs.Messages.Last());
            Apply();
            reopened = ReopenedMachineBending();
            Assert.Empty(reopened.Item.MachineBendingProductionRadii);

            radii = reopened.ProductionRadii;
            Assert.False(radii.RemoveSelectedProductionRadiusCommand.CanExecute(null));
            // 30 and 45 are added, the last row (45) is edited to 30, then 90 is added; the list
            // sorts to 30, 30, 90.
            Editor.Dialogs.Answer(30.0, 45.0, 90.0);
            radii.AddProductionRadiusCommand.Execute(null);
            radii.AddProductionRadiusCommand.Execute(null);
            ((ProductionRadiusViewModel)radii.Items.Last()).InclusiveAngle = "30";
            radii.AddProductionRadiusCommand.Execute(null);
            Assert.Equal(new[] { "30,00°", "30,00°", "90,00°" }, radii.Items.Select(row => ((ProductionRadiusViewModel)row).InclusiveAngle));
        }

        [Fact]
        public void TheSheetPickerNarrowsByMaterialAndThicknessAndSelectsASingleRemainingSheet()
        {
            // Two steel sheets, one aluminium sheet and a 4 mm sheet without material. The
            // material list holds each material once, sorted, and the thickness list holds 2, 3
            // and 4 mm once each.
            Sheet("S2", 2, "Stahl");
            Sheet("S3", 3, "Stahl");
            Sheet("A2", 2, "Alu");
            Editor.Saved(Editor.Repository.CreateSheet("Ohne Werkstoff", 4));
            var editor = Add<ToolGroupBendingContentViewModel>("Werkzeugbezogen");
            var picker = editor.SheetViewModel;
            Assert.Equal(new[] { "Alu", "Stahl" }, picker.AllMaterials);
            Assert.Equal(new[] { "2,00 mm", "3,00 mm", "4,00 mm" }, picker.AllThicknesses);

            // The material filter alone leaves S2 and S3 and selects nothing; adding the 3 mm
            // thickness leaves only S3, which becomes the item's sheet by itself.
            picker.IsFilterActive = true;
            picker.MaterialFilter = "Stahl";
            Assert.Equal(new[] { "S2", "S3" }, picker.ValuesSource.Select(choice => choice.Label));
            Assert.Null(editor.Item.Sheet);
            picker.ThicknessFilter = "3,00 mm";
            Assert.Equal("S3", Assert.Single(picker.ValuesSource).Label);
            Assert.Equal("S3", editor.Item.Sheet.Name);
        }

        [Fact]
        public void ANewDefaultToolPairOffersTheMeasuredToolsOfItsSheetAndASecondPairForTheSheetIsRefused()
        {
            MeasuredTools();
            // Pass 0 saves a pair for S2. Only P1 is offered because its group is measured for S2,
            // while P2 has no group. Pass 1 picks S2 again and must report that a pair already
            // exists.
            for (var pair = 0; pair < 2; pair++)
            {
                var editor = Add<DefaultToolPairContentViewModel>("Vorzugswerkzeuge");
                Choose(editor.SheetSelectionViewModel, "S2");
                if (pair == 0)
                {
                    Assert.Equal(new[] { "P1" }, editor.ToolPistonSelectionViewModel.ValuesSource.Select(choice => choice.Label));
                    Choose(editor.ToolPistonSelectionViewModel, "P1");
                    Choose(editor.ToolDieSelectionViewModel, "D1");
                    Apply();
                }
            }

            Assert.Contains("Für dieses Blech sind bereits Vorzugswerkzeuge vorhanden.", Editor.Content.Error);
            Editor.Repository.RecreateInMemory();
            var saved = Assert.Single(Editor.Repository.GetDefaultToolPairs());
            Assert.Equal(new[] { "S2", "P1", "D1" }, new[] { saved.Sheet.Name, saved.ToolPiston.Name, saved.ToolDie.Name });
        }

        [Fact]
        public void AnUnmeasuredToolIsFlaggedAndEditModeCanBeToggledWhileThePairIsOpen()
        {
            var tools = MeasuredTools();
            // The saved pair uses P1 and D1. Switching to the ungrouped P2 reports that no
            // tool-related measurements exist for that combination.
            var pair = Editor.Saved(Editor.Repository.CreateDefaultToolPair(tools.Sheet, tools.Piston, tools.Die));
            var editor = Show<IDefaultToolPair, DefaultToolPairContentViewModel>(pair);
            Choose(editor.ToolPistonSelectionViewModel, "P2");
            Assert.Contains("Für die Kombination aus diesem Blech, diesem Ober- und Unterwerkzeug existieren keine werkzeugbezogenen Messwerte.", editor.Error);

            // Turning edit mode off keeps the same editor open, and the show-sheet command stays
            // available.
            Editor.EditState.IsEditingEnabled = false;
            Assert.Same(editor, Editor.Content);
            Assert.True(editor.ShowSheetCommand.CanExecute(null));
        }

        [Fact]
        public void AMaterialFormulaIsStoredWithAPointAndShownWithTheCulturesComma()
        {
            Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            var editor = Add<FormularyContentViewModel>("für Werkstoffe");
            editor.Material = editor.AllMaterials.Single();
            // The formula is typed with a decimal comma; it is shown unchanged after apply but
            // stored with a point as "0.5*t".
            editor.ShorteningFormula = "0,5*t";
            Apply();

            Assert.Equal("0,5*t", editor.ShorteningFormula);
            Editor.Repository.RecreateInMemory();
            var saved = Assert.Single(Editor.Repository.GetMaterialFormularies());
            Assert.Equal(new[] { "Stahl", "0.5*t" }, new[] { saved.Material.Name, saved.Shortening });
        }

        [Fact]
        public void AFormularyNeedsTheReferencesOfItsAssignmentAndFormulasThatParse()
        {
            Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            Editor.Saved(Editor.Repository.CreateMachine("M1"));
            Editor.Saved(Editor.Repository.CreateToolPistonGroup("OW"));
            Editor.Saved(Editor.Repository.CreateToolDieGroup("UW"));
            var editor = Add<FormularyContentViewModel>("für Maschinen");
            // The indexer's "Material" entry carries the assignment errors in turn: first the
            // missing material, then the missing machine, then empty once both are set.
            Assert.Equal("Der Werkstoff muss festgelegt werden.", editor["Material"]);
            editor.Material = editor.AllMaterials.Single();
            Assert.Equal("Die Machine muss im festgelegt sein.", editor["Material"]);
            editor.Machine = editor.AllMachines.Single();
            Assert.Equal(new object[] { "", FormularyAssignment.Machine, "M1" }, new object[] { editor["Material"], editor.Item.Assignment, editor.Item.Machine.Name });

            // Switching to the tool-group assignment clears the machine and asks for both groups;
            // once they are set the error is empty and the item's machine is null.
            editor.Assignment = FormularyAssignment.ToolGroupCombination;
            Assert.Equal("Es muss das Oberwerkzeug und Unterwerkzeug festgelegt sein.", editor["Material"]);
            Assert.Null(editor.Machine);
            editor.ToolPistonGroup = editor.AllToolPistonGroups.Single();
            editor.ToolDieGroup = editor.AllToolDieGroups.Single();
            Assert.Equal(new object[] { "", FormularyAssignment.ToolGroupCombination, null }, new object[] { editor["Material"], editor.Item.Assignment, editor.Item.Machine });

            // An unfinished formula gives a position-specific parse error and blocks apply.
            editor.KFactorFormula = "0,5*";
            Assert.Equal("Die Formel ist an Position 5 fehlerhaft.", editor["KFactorFormula"]);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
        }

        [Fact]
        public void TheFormularyTesterEvaluatesWithItsDefaultInputsAndAnInvalidFormulaOrInputBlocksTheTest()
        {
            var tester = new FormularyTesterViewModel();
            // Evaluated with the tester's default inputs, the formula gives 16,333333, shown with
            // a decimal comma and six decimals.
            tester.TestFormula = "(0,5*w+r*t+o)/3";
            tester.FormularyTestCommand.Execute(null);
            Assert.Equal("16,333333", tester.Result);

            // A formula that does not parse and a radius that is no number each set an error
            // status and disable the test command. With "2,5" the formula "r" returns the radius
            // itself and the status is cleared.
            tester.TestFormula = "r+";
            Assert.StartsWith("In der Formel des Formeltesters ist folgender Fehler aufgetreten: ", tester.StatusMessage);
            Assert.False(tester.FormularyTestCommand.CanExecute(null));
            tester.TestFormula = "r";
            tester.Radius = "zwei";
            Assert.Contains("Bitte geben Sie für den Radius einen korrekten Zahlenwert ein.", tester.StatusMessage);
            Assert.False(tester.FormularyTestCommand.CanExecute(null));
            tester.Radius = "2,5";
            tester.FormularyTestCommand.Execute(null);
            Assert.Equal(new[] { "", "2,5" }, new[] { tester.StatusMessage, tester.Result });
        }

        #region Helpers

        private static TContent Add<TContent>(string navigatorLabel)
        {
            // Opens the navigator entry with add set, which shows an editor for a new item of that
            // kind.
            Editor.Navigate(navigatorLabel, add: true);
            return Assert.IsType<TContent>(Editor.Content);
        }

        private static TContent Show<TItem, TContent>(TItem item) where TItem : class
        {
            // Publishing the show event opens the item as the navigator does; the resulting
            // content must be the expected editor type.
            Editor.Events.GetEvent<ShowItemEvent<TItem>>().Publish(item);
            return Assert.IsType<TContent>(Editor.Content);
        }

        private static MachineBendingContentViewModel ShowMachineBending(IMachineBending bending) => Bound(Show<IMachineBending, MachineBendingContentViewModel>(bending));

        /// <summary>
        /// The view's shortening grid reads ShorteningDataTable at once (ItemsSource); that builds
        /// the table the commands and Apply work on.
        /// </summary>
        private static MachineBendingContentViewModel Bound(MachineBendingContentViewModel editor)
        {
            // Reading the property builds the shortening table, so commands and apply have it to
            // work on.
            Assert.NotNull(editor.ShorteningTable.ShorteningDataTable);
            return editor;
        }

        private static MachineBendingContentViewModel ReopenedMachineBending()
        {
            // Reloads the repository and shows its only machine-bending set, so the editor shows
            // what was actually saved.
            Editor.Repository.RecreateInMemory();
            return ShowMachineBending(Editor.Repository.GetMachineBendings().Single());
        }

        private static void Apply()
        {
            // Unlike the item-editor tests, this apply checks only that the command is enabled,
            // not the status message.
            Assert.True(Editor.Workspace.ApplyCommand.CanExecute(null));
            Editor.Workspace.ApplyCommand.Execute(null);
        }

        /// <summary>
        /// Single fails when no choice, or more than one, carries the label.
        /// </summary>
        private static void Choose(SelectionPropertyViewModel selection, string label) => selection.Value = selection.ValuesSource.Single(choice => choice.Label == label);

        /// <summary>
        /// Column 0 holds the displayed angle text, so a row is found by strings like "90,00°".
        /// </summary>
        private static DataRow Row(MachineBendingShorteningTableViewModel table, string angle) => table.ShorteningDataTable.Rows.Cast<DataRow>().Single(row => (string)row[0] == angle);

        /// <summary>
        /// Invariant formatting gives points ("1.5"), and sorting makes the comparison independent
        /// of storage order.
        /// </summary>
        private static string[] Cells(IMachineBending bending) => bending.MachineBendingShortenings.Select(cell => FormattableString.Invariant($"{cell.InclusiveAngle}/{cell.Radius}/{cell.Shortening}")).OrderBy(cell => cell).ToArray();

        private static ISheet Sheet(string name, double thickness, string materialName)
        {
            var sheet = Editor.Repository.CreateSheet(name, thickness);
            // An existing material of that name is reused, so S2 and S3 share one Stahl and
            // AllMaterials lists it once.
            sheet.Material = Editor.Repository.GetMaterials().SingleOrDefault(known => known.Name == materialName) ?? Editor.Saved(Editor.Repository.CreateMaterial(materialName));
            return Editor.Saved(sheet);
        }

        /// <summary>Saved measurements of sheet "S2" (steel, 2 mm) with the groups "OW" and "UW".</summary>
        private static IToolGroupBending ToolGroupBending()
        {
            // Creates and saves the groups OW and UW and the sheet S2 each time it is called.
            var pistons = Editor.Saved(Editor.Repository.CreateToolPistonGroup("OW"));
            var dies = Editor.Saved(Editor.Repository.CreateToolDieGroup("UW"));
            return Editor.Saved(Editor.Repository.CreateToolGroupBending(Sheet("S2", 2, "Stahl"), pistons, dies));
        }

        /// <summary>Saved, empty measurements of sheet "S2" on machine "M1".</summary>
        private static IMachineBending MachineBending() => Editor.Saved(Editor.Repository.CreateMachineBending(Sheet("S2", 2, "Stahl"), Editor.Saved(Editor.Repository.CreateMachine("M1"))));

        /// <summary>
        /// The upper tool "P1" and lower tool "D1" of the groups measured for "S2", and the upper
        /// tool "P2" of no group.
        /// </summary>
        private static (ISheet Sheet, IToolPiston Piston, IToolDie Die) MeasuredTools()
        {
            // P1 and D1 are put into the measured groups before they are saved; P2 is saved
            // without a group.
            var bending = ToolGroupBending();
            var piston = Editor.Repository.CreateToolPiston("P1");
            piston.ToolPistonGroup = bending.ToolPistonGroup;
            var die = Editor.Repository.CreateToolDie("D1");
            die.ToolDieGroup = bending.ToolDieGroup;
            Editor.Saved(Editor.Repository.CreateToolPiston("P2"));
            return (bending.Sheet, Editor.Saved(piston), Editor.Saved(die));
        }

        #endregion
    }
}
