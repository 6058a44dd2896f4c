/*
 * Drives the item editors through the shared Editor fixture the way a user would. Each test saves
 * items with Editor.Saved and opens an editor, either by publishing a ShowItemEvent (Open) or by
 * running an add command (Run). It then changes view-model values and runs the workspace apply
 * command (Apply). Many tests then call Repository.RecreateInMemory and query the repository
 * again, so the checks read what was stored rather than the editor's own objects. Execute asserts
 * CanExecute before running a command, so a disabled command fails the test instead of being
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Xunit;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    /// <summary>
    /// The item editors: materials, sheets and their attributes, machines and
    /// their tool lists, tools and tool groups, and the items added from them.
    /// </summary>
    public class EditorJobTests : EditorTest
    {
        /// <summary>
        /// Exact text expected on a name that already exists, trailing space included; Assert.Equal
        /// compares it verbatim, so any change to the message fails both name tests.
        /// </summary>
        private const string DuplicateName = "Der Name ist bereits in der Datenbank vorhanden. Bitte vergeben Sie einen neuen Namen. ";

        /// <summary>
        /// Shorthand for the fixture's repository, used by every test and helper in this class.
        /// </summary>
        private static IRepository Repository => Editor.Repository;

        [Fact]
        public void MaterialEditorSavesNameCadNamesAndDefaultFlagAndListsItsSheets()
        {
            // Stahl gets sheet S1 and a second material Alu gets sheet A1, so the sheet list of
            // the opened editor must show S1 only.
            var steel = Editor.Saved(Repository.CreateMaterial("Stahl"));
            SavedSheet("S1", 1, steel);
            SavedSheet("A1", 1, Editor.Saved(Repository.CreateMaterial("Alu")));

            var editor = Open<IMaterial, MaterialContentViewModel>(steel);
            Assert.Equal(new[] { "S1" }, Names(editor.UsedBySheets.Items));
            editor.NameViewModel.Value = "Stahl S235";
            // The input has surrounding spaces, an empty entry and a repeated St37; the editor
            // normalises it to "St37; St52" (trimmed, empties and duplicates dropped, joined by ";
            // ") and stores the two names as a list.
            editor.CadMaterialsViewModel.Value = " St37;St52;; St37 ";
            editor.IsDefaultMaterialViewModel.Value = true;
            Assert.Equal("St37; St52", editor.CadMaterialsViewModel.Value);
            Apply();

            // From here the assertions run against the repository queried afresh, not against the
            // editor's item.
            Repository.RecreateInMemory();
            var saved = Repository.GetMaterials().Single(material => material.Name == "Stahl S235");
            Assert.Equal(new[] { "St37", "St52" }, saved.CadMaterialNames);
            Assert.True(saved.IsDefaultMaterial);
        }

        [Fact]
        public void NameCheckRefusesBlankAndDuplicateNamesAlsoWithSpacesAroundAndTrimsGoodOnes()
        {
            Editor.Saved(Repository.CreateMaterial("Alu"));
            var editor = Open<IMaterial, MaterialContentViewModel>(Editor.Saved(Repository.CreateMaterial("Stahl")));

            // The empty string gives the empty-text error; "Alu" and "Alu " both give the
            // duplicate error, so names are compared after trimming. Each error is also the
            // workspace status message and blocks apply.
            foreach (var typed in new[] { "", "Alu", "Alu " })
            {
                editor.NameViewModel.Value = typed;
                Assert.Equal(typed == "" ? "Der Text darf nicht leer sein." : DuplicateName, editor.NameViewModel.Error);
                Assert.Equal(editor.NameViewModel.Error, Editor.Workspace.StatusMessage);
                Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
            }

            // A valid name is trimmed on assignment. After apply, the edited Stahl is renamed, so
            // the materials are Alu and Kupfer.
            editor.NameViewModel.Value = " Kupfer ";
            Assert.Equal("Kupfer", editor.NameViewModel.Value);
            Apply();
            Assert.Equal(new[] { "Alu", "Kupfer" }, Repository.GetMaterials().Select(material => material.Name).OrderBy(name => name));
        }

        [Fact]
        public void SheetAddedForAMaterialIsPresetToItAndListedByItOnceSaved()
        {
            var material = Open<IMaterial, MaterialContentViewModel>(Editor.Saved(Repository.CreateMaterial("Stahl")));

            // The add command switches the content to a new sheet editor with the default name and
            // the opened material preset.
            var sheet = Run<SheetContentViewModel>(material.AddSheetCommand);
            Assert.True(sheet.IsNew);
            Assert.Equal("Neues Blech", sheet.NameViewModel.Value);
            Assert.Equal("Stahl", sheet.MaterialViewModel.Value.Label);
            Apply();

            // LastContentCommand returns to the very same material editor (Assert.Same), whose
            // sheet list now contains the sheet just saved.
            Assert.Same(material, Run<MaterialContentViewModel>(Editor.Workspace.LastContentCommand));
            Assert.Equal(new[] { "Neues Blech" }, Names(material.UsedBySheets.Items));
        }

        [Fact]
        public void SheetEditorGeneratesTheNameFromMaterialAndThicknessAndSavesTheSheet()
        {
            var alu = Editor.Saved(Repository.CreateMaterial("Alu"));
            SavedSheet("Alu 1", 1, alu);
            // The edited sheet is "Blech", 1.5 mm, of material S235; "Alu 1" belongs to Alu and
            // shows up only after Alu is chosen.
            var editor = Open<ISheet, SheetContentViewModel>(SavedSheet("Blech", 1.5, Editor.Saved(Repository.CreateMaterial("S235"))));

            // The generated name is the material name, a dash and a thickness suffix: S235 at 1.5
            // mm gives "S235-15", and later Alu at 2.5 mm gives "Alu-25".
            Execute(editor.GenerateSheetNameCommand);
            Assert.Equal("S235-15", editor.NameViewModel.Value);
            // Comma decimal and unit are accepted; the value is stored as 2.5.
            editor.ThicknessViewModel.Value = "2,5 mm";
            editor.MaterialViewModel.Value = editor.MaterialViewModel.ValuesSource.Single(material => material.Label == "Alu");
            // The sheet list follows the chosen material and leaves out the edited sheet, which it
            // still does after the sheet is saved under Alu.
            Assert.Equal(new[] { "Alu 1" }, Names(editor.SheetsCollection.Items));
            Execute(editor.GenerateSheetNameCommand);
            Assert.Equal("Alu-25", editor.NameViewModel.Value);
            Apply();

            Assert.Equal(new[] { "Alu 1" }, Names(editor.SheetsCollection.Items));
            Repository.RecreateInMemory();
            var saved = Repository.GetSheets().Single(sheet => sheet.Name == "Alu-25");
            Assert.Equal(2.5, saved.Thickness);
            Assert.Equal("Alu", saved.Material.Name);
        }

        [Fact]
        public void ThicknessThatIsNoLengthOrNotAboveZeroIsRefused()
        {
            var editor = Open<ISheet, SheetContentViewModel>(SavedSheet("Blech", 1.5, Editor.Saved(Repository.CreateMaterial("Stahl"))));

            // Text that is not a length gives the length-format error; "0" parses but breaks the
            // greater-than-zero rule. Both block apply.
            editor.ThicknessViewModel.Value = "dünn";
            Assert.Equal("Bitte geben Sie einen korrekten Längenwert ein.", editor.ThicknessViewModel.Error);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));

            editor.ThicknessViewModel.Value = "0";
            Assert.Equal("Die Blechdicke muss größer als 0 sein.", editor.ThicknessViewModel.Error);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
        }

        [Fact]
        public void SheetAttributesAreWrittenOnApplyAndADefaultValueIsReset()
        {
            var editor = Open<ISheet, SheetContentViewModel>(SavedSheet("Blech", 1, Editor.Saved(Repository.CreateMaterial("Stahl"))));

            // Attributes are found by definition name and take enum or bool values; all three
            // together make the editor modified.
            SetAttribute(editor, "Beschichtung", Coating.Galvanized);
            SetAttribute(editor, "Folie", FoilType.FoilOneSide);
            SetAttribute(editor, "Kratzfrei", true);
            Assert.True(editor.IsModified);
            Apply();
            // A second apply sets the coating back to CoatingNone; the read-back shows it reset
            // while foil and scratch-free keep their values.
            SetAttribute(editor, "Beschichtung", Coating.CoatingNone);
            Apply();

            Repository.RecreateInMemory();
            var sheet = Repository.GetSheets().Single();
            Assert.Equal(Coating.CoatingNone, Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating).GetValue(sheet));
            Assert.Equal(FoilType.FoilOneSide, Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetFoilType).GetValue(sheet));
            Assert.Equal(true, Repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetScratchFree).GetValue(sheet));
        }

        [Fact]
        public void MeasurementSetAddedFromASheetAMachineOrAToolGroupIsLinkedToIt()
        {
            var sheet = SavedSheet("Blech", 1, Editor.Saved(Repository.CreateMaterial("Stahl")));
            var machine = Editor.Saved(Repository.CreateMachine("M1"));
            var upper = Editor.Saved(Repository.CreateToolPistonGroup("OG1"));
            var lower = Editor.Saved(Repository.CreateToolDieGroup("UG1"));

            // Each add command is run from a freshly opened editor of one item; the new set has
            // only that reference filled. The arrays list sheet, upper group and lower group (or
            // sheet and machine) in that order.
            var toolSet = Run<ToolGroupBendingContentViewModel>(Open<ISheet, SheetContentViewModel>(sheet).AddToolGroupBendingCommand);
            Assert.Equal(new[] { "Blech", null, null }, new[] { toolSet.Item.Sheet?.Name, toolSet.Item.ToolPistonGroup?.Name, toolSet.Item.ToolDieGroup?.Name });
            var machineSet = Run<MachineBendingContentViewModel>(Open<ISheet, SheetContentViewModel>(sheet).AddMachineBendingCommand);
            Assert.Equal(new[] { "Blech", null }, new[] { machineSet.Item.Sheet?.Name, machineSet.Item.Machine?.Name });
            machineSet = Run<MachineBendingContentViewModel>(Open<IMachine, MachineContentViewModel>(machine).AddMachineBendingCommand);
            Assert.Equal(new[] { null, "M1" }, new[] { machineSet.Item.Sheet?.Name, machineSet.Item.Machine?.Name });
            toolSet = Run<ToolGroupBendingContentViewModel>(Open<IToolPistonGroup, ToolPistonGroupContentViewModel>(upper).AddToolGroupBendingCommand);
            Assert.Equal(new[] { null, "OG1", null }, new[] { toolSet.Item.Sheet?.Name, toolSet.Item.ToolPistonGroup?.Name, toolSet.Item.ToolDieGroup?.Name });
            toolSet = Run<ToolGroupBendingContentViewModel>(Open<IToolDieGroup, ToolDieGroupContentViewModel>(lower).AddToolGroupBendingCommand);
            Assert.Equal(new[] { null, null, "UG1" }, new[] { toolSet.Item.Sheet?.Name, toolSet.Item.ToolPistonGroup?.Name, toolSet.Item.ToolDieGroup?.Name });
        }

        [Fact]
        public void RenamingAMachineRenamesItsToolList()
        {
            var editor = Open<IMachine, MachineContentViewModel>(Editor.Saved(Repository.CreateMachine("M1")));

            // Renaming the machine also renames its tool list, which is checked as the fixed
            // prefix followed by the new name.
            editor.NameViewModel.Value = "Abkantpresse";
            editor.IsDefaultMachineViewModel.Value = true;
            Apply();

            Repository.RecreateInMemory();
            var machine = Repository.GetMachines().Single();
            Assert.Equal("Abkantpresse", machine.Name);
            Assert.True(machine.IsDefaultMachine);
            Assert.Equal("Werkzeugliste von Abkantpresse", machine.ToolList.Name);
        }

        [Fact]
        public void ToolsTickedForAMachineAndToolsAddedFromItAreInItsToolList()
        {
            Editor.Saved(Repository.CreateToolPiston("O1"));
            Editor.Saved(Repository.CreateToolPiston("O2"));
            Editor.Saved(Repository.CreateToolDie("U1"));
            var editor = Open<IMachine, MachineContentViewModel>(Editor.Saved(Repository.CreateMachine("M1")));
            var pistons = editor.ToolPistonNamesCollectionViewModel;
            var dies = editor.ToolDieNamesCollectionViewModel;
            // The collection starts in the selected-only view, empty because the machine has no
            // tools yet. The first toggle shows all tools (O1, O2); after ticking O1 and U1 and
            // applying, the next toggle shows only the ticked O1.
            Assert.Empty(pistons.Items);

            Execute(editor.ShowSelectedToolPistonListCollectionCommand);
            Execute(editor.ShowSelectedToolDieListCollectionCommand);
            Assert.Equal(new[] { "O1", "O2" }, Names(pistons.Items));
            ((ToolPistonViewModel)pistons.Items.First()).CollectionAssignment.IsChecked = true;
            ((ToolDieViewModel)dies.Items.Single()).CollectionAssignment.IsChecked = true;
            Assert.True(editor.IsModified);
            Apply();
            Execute(editor.ShowSelectedToolPistonListCollectionCommand);
            Assert.Equal(new[] { "O1" }, Names(pistons.Items));

            // A tool added from the machine editor gets the default name. After apply,
            // LastContentCommand returns to the machine, whose list now shows it before O1.
            var tool = Run<ToolPistonContentViewModel>(editor.AddToolPistonCommand);
            Assert.Equal("Neues Oberwerkzeug", tool.NameViewModel.Value);
            Apply();
            Run<MachineContentViewModel>(Editor.Workspace.LastContentCommand);
            Assert.Equal(new[] { "Neues Oberwerkzeug", "O1" }, Names(pistons.Items));

            Repository.RecreateInMemory();
            var toolList = Repository.GetMachines().Single().ToolList;
            // OrderBy makes the check independent of the order the repository returns the tools
            // in.
            Assert.Equal(new[] { "Neues Oberwerkzeug", "O1" }, toolList.ToolPistons.Select(piston => piston.Name).OrderBy(name => name));
            Assert.Equal(new[] { "U1" }, toolList.ToolDies.Select(die => die.Name));
        }

        [Fact]
        public void FormularyAddedFromAMachineOrAToolGroupIsPresetToIt()
        {
            var machine = Editor.Saved(Repository.CreateMachine("M1"));
            var upper = Editor.Saved(Repository.CreateToolPistonGroup("OG1"));
            var lower = Editor.Saved(Repository.CreateToolDieGroup("UG1"));

            // A formulary added from a machine gets the Machine assignment and that machine, but
            // still reports the missing material as its error.
            var formulary = Run<FormularyContentViewModel>(Open<IMachine, MachineContentViewModel>(machine).AddMachineFormularyCommand);
            Assert.Equal(FormularyAssignment.Machine, formulary.Assignment);
            Assert.Equal("M1", formulary.Machine.Name);
            Assert.Equal("Der Werkstoff muss festgelegt werden.", formulary.Error);
            formulary = Run<FormularyContentViewModel>(Open<IToolPistonGroup, ToolPistonGroupContentViewModel>(upper).AddToolGroupFormularyCommand);
            Assert.Equal(FormularyAssignment.ToolGroupCombination, formulary.Assignment);
            Assert.Equal("OG1", formulary.ToolPistonGroup.Name);
            formulary = Run<FormularyContentViewModel>(Open<IToolDieGroup, ToolDieGroupContentViewModel>(lower).AddToolGroupFormularyCommand);
            Assert.Equal(FormularyAssignment.ToolGroupCombination, formulary.Assignment);
            Assert.Equal("UG1", formulary.ToolDieGroup.Name);
        }

        [Fact]
        public void UpperToolEditorChoosesTheGroupAndListsItsDefaultPairs()
        {
            Editor.Saved(Repository.CreateToolPistonGroup("OG1"));
            var piston = Editor.Saved(Repository.CreateToolPiston("O1"));
            // A default pair without sheet links O1 with U1, so O1's editor lists one pair. The
            // show-group command stays disabled until a group is chosen.
            Editor.Saved(Repository.CreateDefaultToolPair(null, piston, Editor.Saved(Repository.CreateToolDie("U1"))));
            var editor = Open<IToolPiston, ToolPistonContentViewModel>(piston);
            Assert.Equal(new[] { "O1" }, editor.DefaultToolPairsCollection.Items.Select(pair => pair.Item.ToolPiston.Name));
            Assert.False(editor.ShowToolPistonGroupCommand.CanExecute(null));

            editor.ToolPistonGroupViewModel.Value = editor.ToolPistonGroupViewModel.ValuesSource.Single(group => group.Label == "OG1");
            Assert.True(editor.ShowToolPistonGroupCommand.CanExecute(null));
            Apply();

            Repository.RecreateInMemory();
            Assert.Equal("OG1", Repository.GetToolPistons().Single().ToolPistonGroup.Name);
        }

        [Fact]
        public void LowerToolEditorReloadsItsPairListAfterApplyAndAddsAPairForTheTool()
        {
            Editor.Saved(Repository.CreateToolDieGroup("UG1"));
            var editor = Open<IToolDie, ToolDieContentViewModel>(Editor.Saved(Repository.CreateToolDie("U1")));
            var changed = new List<string>();
            // Records every property name the editor raises; after apply it must include
            // DefaultToolPairsCollection so a bound view reloads the pair list.
            PropertyChangedEventHandler handler = (sender, args) => changed.Add(args.PropertyName);
            editor.PropertyChanged += handler;

            editor.ToolDieGroupViewModel.Value = editor.ToolDieGroupViewModel.ValuesSource.Single(group => group.Label == "UG1");
            Apply();
            Assert.Contains(nameof(editor.DefaultToolPairsCollection), changed);

            // A pair added from the lower-tool editor is preset with that tool, which now carries
            // the group saved by the previous apply.
            var pair = Run<DefaultToolPairContentViewModel>(editor.AddDefaultToolPairCommand);
            Assert.Equal("U1", pair.Item.ToolDie.Name);
            Assert.Equal("UG1", pair.Item.ToolDie.ToolDieGroup.Name);
            // Keeps the handler object reachable until the assertions are done, whatever way the
            // event holds its subscribers.
            GC.KeepAlive(handler);
        }

        [Fact]
        public void TickingAToolPutsItIntoTheGroupAndUntickingTakesItOut()
        {
            // OG1 starts empty, O2 belongs to OG2, O1 has no group, and U1 is in UG1.
            var upper = Editor.Saved(Repository.CreateToolPistonGroup("OG1"));
            var other = Repository.CreateToolPiston("O2");
            other.ToolPistonGroup = Editor.Saved(Repository.CreateToolPistonGroup("OG2"));
            Editor.Saved(other);
            Editor.Saved(Repository.CreateToolPiston("O1"));
            var lower = Editor.Saved(Repository.CreateToolDieGroup("UG1"));
            var die = Repository.CreateToolDie("U1");
            die.ToolDieGroup = lower;
            Editor.Saved(die);

            var pistons = Open<IToolPistonGroup, ToolPistonGroupContentViewModel>(upper);
            // Initially the selected-only view of OG1 is empty; the toggle lists all upper tools,
            // including O2 of another group. Ticking both and applying moves O2 from OG2 into OG1.
            Assert.Empty(pistons.ToolPistonsCollectionViewModel.Items);
            Execute(pistons.ShowSelectedToolPistonsCollectionCommand);
            foreach (ToolPistonViewModel row in pistons.ToolPistonsCollectionViewModel.Items)
            {
                row.CollectionAssignment.IsChecked = true;
            }

            Apply();
            Execute(pistons.ShowSelectedToolPistonsCollectionCommand);
            Assert.Equal(new[] { "O1", "O2" }, Names(pistons.ToolPistonsCollectionViewModel.Items));

            var dies = Open<IToolDieGroup, ToolDieGroupContentViewModel>(lower);
            ((ToolDieViewModel)dies.ToolDiesCollectionViewModel.Items.Single()).CollectionAssignment.IsChecked = false;
            Apply();
            Assert.Empty(dies.ToolDiesCollectionViewModel.Items);

            Repository.RecreateInMemory();
            Assert.Equal(new[] { "OG1", "OG1" }, Repository.GetToolPistons().Select(piston => piston.ToolPistonGroup.Name));
            Assert.Null(Repository.GetToolDies().Single().ToolDieGroup);
        }

        [Fact]
        public void EditSwitchReachesTheToolListCommandsAMachineEditorMadeOnlyWhenAsked()
        {
            var editor = Open<IMachine, MachineContentViewModel>(Editor.Saved(Repository.CreateMachine("M1")));
            // The toggle command is read before editing is switched off, so its CanExecuteChanged
            // subscription exists when the switch happens.
            var toggle = editor.ShowSelectedToolDieListCollectionCommand;
            var raised = 0;
            EventHandler handler = (sender, args) => raised++;
            toggle.CanExecuteChanged += handler;

            // Switching edit mode off raises the toggle's CanExecuteChanged exactly once and
            // disables both the toggle and the add-tool command.
            Editor.EditState.IsEditingEnabled = false;
            Assert.Equal(1, raised);
            Assert.False(toggle.CanExecute(null));
            Assert.False(editor.AddToolPistonCommand.CanExecute(null));
            GC.KeepAlive(handler);
        }

        /// <summary>
        /// Shows the item as the navigator and the editors' Show commands do; modified content is
        /// left as the user would: discarded, or given up when it has an error.
        /// </summary>
        private static TContent Open<TItem, TContent>(TItem item) where TItem : class, ISheetMetalData
        {
            // A modified editor would prompt when left: the queued answer is true (give up) when
            // it has an error, otherwise "discard". This keeps a previous test step from blocking
            // the switch.
            var current = Editor.Content;
            if (current != null && current.IsModified)
            {
                Editor.Dialogs.Answer(current.HasError ? (object)true : "discard");
            }

            // Publishing the show event is how the navigator opens an item; the resulting content
            // must be of the expected editor type.
            Editor.Events.GetEvent<ShowItemEvent<TItem>>().Publish(item);
            return Assert.IsType<TContent>(Editor.Content);
        }

        private static TContent Run<TContent>(ICommand command)
        {
            // Commands that open another editor replace Editor.Content, so the new editor is read
            // from there.
            Execute(command);
            return Assert.IsType<TContent>(Editor.Content);
        }

        private static void Execute(ICommand command)
        {
            // A disabled command fails the test here instead of being executed regardless.
            Assert.True(command.CanExecute(null));
            command.Execute(null);
        }

        private static void Apply()
        {
            // Every successful apply in these tests must leave the "data taken over" status
            // message.
            Execute(Editor.Workspace.ApplyCommand);
            Assert.Equal("Geänderte Daten übernommen.", Editor.Workspace.StatusMessage);
        }

        private static ISheet SavedSheet(string name, double thickness, IMaterial material)
        {
            // The material is set before saving, so the saved sheet already carries it.
            var sheet = Repository.CreateSheet(name, thickness);
            sheet.Material = material;
            return Editor.Saved(sheet);
        }

        private static void SetAttribute(SheetContentViewModel editor, string name, object value)
        {
            // Single throws when no attribute, or more than one, has the given definition name.
            editor.Attributes.Attributes.Single(attribute => attribute.AttributeDefinition.Name == name).Value = value;
        }

        private static IEnumerable<string> Names<T>(IEnumerable<CollectionItemViewModel<T>> rows) where T : class, ISheetMetalData
        {
            // Each row's item is cast to IHasName, so a row whose item has no name fails with a
            // cast exception.
            return rows.Select(row => ((IHasName)row.Item).Name);
        }
    }
}
