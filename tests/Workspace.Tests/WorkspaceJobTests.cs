/*
 * Drives the workspace the way a user would, through the shared Editor fixture: items are seeded
 * and saved, and content is opened by navigator label, by ShowItemEvent or by a list row's
 * ShowCommand. The tests then execute commands on Workspace or on the open content. Dialog
 * outcomes are set up front with Dialogs.Answer, and the counts in Dialogs.Messages show that the
 * answers are used one per prompt, in order. Stored values are re-read from the repository, after
 * RecreateInMemory where it is called, so the assertions separate what was stored from what only
 * the open view model holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents.Debug;
using Xunit;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    /// <summary>
    /// The workspace flow: lists, opening, apply, cancel, leaving modified content, last content,
    /// add, copy, delete, and the events and services other modules use.
    /// </summary>
    public class WorkspaceJobTests : EditorTest
    {
        /// <summary>
        /// Question asked when modified content is about to be left. Tests compare prompts against
        /// it to confirm which question came up and how often.
        /// </summary>
        private const string SaveOrDiscard = "Sollen die geänderten Daten verworfen oder gespeichert werden?";

        [Fact]
        public void FormularyListsShowTheFormulariesOfTheirAssignment()
        {
            var repository = Editor.Repository;
            var material = Editor.Saved(repository.CreateMaterial("Stahl"));
            var machine = Editor.Saved(repository.CreateMachine("Presse"));
            var pistonGroup = Editor.Saved(repository.CreateToolPistonGroup("OG"));
            var dieGroup = Editor.Saved(repository.CreateToolDieGroup("UG"));
            // Each formulary gets a different assignment, index-aligned with the labels below: 0
            // to the material, 1 to material plus machine, 2 to material plus tool group
            // combination. The out messages are not checked.
            var formularies = new[] { repository.CreateFormulary(), repository.CreateFormulary(), repository.CreateFormulary() };
            string message;
            formularies[0].TryAssignToMaterial(material, UnitSystemType.Metric, out message);
            formularies[1].TryAssignToMachine(material, machine, UnitSystemType.Metric, out message);
            formularies[2].TryAssignToToolGroupCombination(material, pistonGroup, dieGroup, UnitSystemType.Metric, out message);
            // Saved only after assigning, so the stored formularies carry their assignments.
            Array.ForEach(formularies, formulary => Editor.Saved(formulary));

            var labels = new[] { "Werkstoffe", "Maschinen", "Werkzeuge" };
            for (var i = 0; i < labels.Length; i++)
            {
                // Navigates by the shared partial label "für …". The title must name the list, and
                // Single requires each list to hold exactly the formulary with the same index, so
                // a list that also showed the other assignments would fail.
                Editor.Navigate("für " + labels[i]);
                Assert.Equal("Formeln für " + labels[i], Editor.Content.Title);
                Assert.Same(formularies[i], List<IFormulary>().Items.Single().Item);
            }
        }

        [Fact]
        public void TheSelectedEntryOrARowOpensItsEditor()
        {
            var stahl = Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            var alu = Editor.Saved(Editor.Repository.CreateMaterial("Alu"));
            Editor.Navigate("Werkstoffe");
            var list = List<IMaterial>();

            // ShowCommand needs exactly one selected row: it is disabled with no selection and
            // stays disabled with two rows selected.
            Assert.False(Editor.Workspace.ShowCommand.CanExecute(null));
            Select(list, stahl, alu);
            Assert.False(Editor.Workspace.ShowCommand.CanExecute(null));
            Select(list, stahl);
            Editor.Workspace.ShowCommand.Execute(null);
            Assert.Same(stahl, Material().Item);

            Editor.Navigate("Werkstoffe");
            // A row's own ShowCommand opens that row's item whatever is selected, here alu after
            // stahl was shown.
            List<IMaterial>().Items.Single(row => row.Item == alu).ShowCommand.Execute(null);
            Assert.Same(alu, Material().Item);
        }

        [Fact]
        public void ShowMaterialFromAModifiedSheetDiscardsAndOpensTheReloadedMaterial()
        {
            var stahl = Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            var sheet = Editor.Repository.CreateSheet("Blech", 2);
            sheet.Material = stahl;
            Editor.Saved(sheet);
            Editor.Events.GetEvent<ShowItemEvent<ISheet>>().Publish(sheet);
            var sheetEditor = (SheetContentViewModel)Editor.Content;
            sheetEditor.NameViewModel.Value = "Blech geändert";
            // The first prompt is answered cancel, which keeps the sheet editor in place. The
            // second is answered discard, which lets ShowMaterial leave the modified sheet.
            Editor.Dialogs.Answer("cancel", "discard");
            sheetEditor.ShowMaterialCommand.Execute(null);
            Assert.Same(sheetEditor, Editor.Content);
            sheetEditor.ShowMaterialCommand.Execute(null);

            Assert.Equal(new[] { SaveOrDiscard, SaveOrDiscard }, Editor.Dialogs.Messages);
            // The opened material is a fresh instance from the repository, not the stahl object
            // the sheet referenced. The discarded rename never reached the stored sheet, which
            // keeps the name "Blech".
            var reloaded = Editor.Repository.GetMaterials().Single();
            Assert.NotSame(stahl, reloaded);
            Assert.Same(reloaded, Material().Item);
            Assert.Contains(Editor.Repository.GetSheets(), s => s.Name == "Blech");

            Editor.Events.GetEvent<ShowItemEvent<ISheet>>().Publish(Editor.Saved(Editor.Repository.CreateSheet("Lose", 1)));
            // A sheet saved without a material gives ShowMaterialCommand nothing to open, so the
            // command is disabled.
            Assert.False(((SheetContentViewModel)Editor.Content).ShowMaterialCommand.CanExecute(null));
        }

        [Fact]
        public void ApplySavesTheEditAndIsRefusedWhileTheEditorHasAnError()
        {
            OpenMaterial("Stahl");
            // Apply is disabled for unmodified content. A whitespace-only name is an error and
            // keeps Apply disabled even though the content is now modified.
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
            Material().NameViewModel.Value = " ";
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));

            Material().NameViewModel.Value = "Edelstahl";
            Editor.Workspace.ApplyCommand.Execute(null);

            Assert.Equal("Geänderte Daten übernommen.", Editor.Workspace.StatusMessage);
            // After a successful apply the content counts as unmodified again, and the new name is
            // what the repository returns.
            Assert.False(Editor.Content.IsModified);
            Editor.Repository.RecreateInMemory();
            Assert.Equal("Edelstahl", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void CancelAsksAndDiscardsOnlyOnYes()
        {
            OpenMaterial("Stahl");
            Material().NameViewModel.Value = "Edelstahl";
            // Answers no, then yes, to the discard question. The first cancel keeps the edit. The
            // second reverts the editor to the stored name, and the stored name itself never
            // changed.
            Editor.Dialogs.Answer(false, true);

            Editor.Workspace.CancelCommand.Execute(null);
            Assert.True(Editor.Content.IsModified);
            Editor.Workspace.CancelCommand.Execute(null);

            Assert.Equal(2, Editor.Dialogs.Messages.Count(m => m == "Sollen die geänderten Daten verworfen werden?"));
            Assert.False(Editor.Content.IsModified);
            Assert.Equal("Stahl", Material().NameViewModel.Value);
            Assert.Equal("Stahl", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void AddWhileTheOpenEditorIsModifiedNeedsValidDataAndSaving()
        {
            OpenMaterial("Stahl");
            var editor = Material();
            // An empty name makes the open content invalid, so adding is refused with an error
            // message alone, before any save question is asked.
            editor.NameViewModel.Value = "";
            Editor.Navigate("Werkstoffe", add: true);
            Assert.Equal("Die aktuellen Daten enthalten einen Fehler, daher können Sie keinen neuen Eintrag erzeugen.", Editor.Dialogs.Messages.Single());

            editor.NameViewModel.Value = "Edelstahl";
            // With valid data, adding asks to save first. The false answer keeps the editor and
            // saves nothing, as the single stored material shows. The true answer saves
            // "Edelstahl" and then opens the new material.
            Editor.Dialogs.Answer(false, true);
            Editor.Navigate("Werkstoffe", add: true);
            Assert.Same(editor, Editor.Content);
            Assert.Single(Editor.Repository.GetMaterials());
            Editor.Navigate("Werkstoffe", add: true);

            Assert.Equal(2, Editor.Dialogs.Messages.Count(m => m.StartsWith("Zum Erzeugen eines neuen Eintrags müssen die geänderten Daten gespeichert werden.")));
            Assert.Equal("Neuer Werkstoff", Material().NameViewModel.Value);
            Editor.Repository.RecreateInMemory();
            Assert.Equal("Edelstahl", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void LastContentTogglesBackAndStaysWhenLeavingIsCancelled()
        {
            Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            Editor.Navigate("Werkstoffe");
            var listContent = Editor.Content;
            // Disabled because only the list has been shown so far and there is no earlier content
            // to return to.
            Assert.False(Editor.Workspace.LastContentCommand.CanExecute(null));
            List<IMaterial>().Items.Single().ShowCommand.Execute(null);
            var editor = Material();

            // Two calls swap list and editor back and forth, so the last content is always the one
            // shown just before.
            Editor.Workspace.LastContentCommand.Execute(null);
            Assert.Same(listContent, Editor.Content);
            Editor.Workspace.LastContentCommand.Execute(null);
            Assert.Same(editor, Editor.Content);

            editor.NameViewModel.Value = "Edelstahl";
            // Only one answer is given. The cancel at the save-or-discard prompt keeps the
            // modified editor, and Messages.Single shows the question was asked exactly once.
            Editor.Dialogs.Answer("cancel");
            Editor.Workspace.LastContentCommand.Execute(null);
            Assert.Same(editor, Editor.Content);
            Assert.Equal(SaveOrDiscard, Editor.Dialogs.Messages.Single());
        }

        /// <summary>
        /// The last content on the ribbon; on the way a new item is cancelled, which leaves only the last content.
        /// </summary>
        [Fact]
        public void RibbonFollowsALastContentDroppedWhileNothingIsShown()
        {
            // The ribbon model is built directly and observed through PropertyChanged. It starts
            // false because nothing has been shown yet.
            var ribbon = new WorkspaceRibbonTabModel();
            Assert.False(ribbon.HasContentOrLastContent);
            var raised = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => raised.Add(e.PropertyName);
            ribbon.PropertyChanged += handler;
            Editor.Navigate("Werkstoffe");
            // Add from the list opens a new, unsaved material. Cancelling it with a yes answer
            // drops the editor without storing anything, so Content is null while the list remains
            // as last content, and the ribbon reports that.
            Editor.Workspace.AddCommand.Execute(null);
            Assert.True(Material().IsNew);
            Editor.Dialogs.Answer(true);
            Editor.Workspace.CancelCommand.Execute(null);
            Assert.Null(Editor.Content);
            Assert.Empty(Editor.Repository.GetMaterials());
            Assert.True(ribbon.HasContentOrLastContent);

            raised.Clear();
            // Force close also drops the last content. The ribbon must turn false and raise a
            // change for HasContentOrLastContent.
            Editor.Events.GetEvent<CloseContentEvent>().Publish(new CloseContentEventArgs(CloseContentRequest.Force));

            Assert.False(ribbon.HasContentOrLastContent);
            Assert.Contains("HasContentOrLastContent", raised);
            // Keeps the handler object reachable until after the assertions.
            GC.KeepAlive(handler);
        }

        [Fact]
        public void AddFromTheListCreatesANewItemThatApplySaves()
        {
            Editor.Navigate("Werkstoffe");
            var list = List<IMaterial>();
            Editor.Workspace.AddCommand.Execute(null);
            var editor = Material();
            Assert.True(editor.IsNew);
            Assert.Equal("Neuer Werkstoff", editor.NameViewModel.Value);
            // The list had no rows before Add, so Single shows the new, unsaved material is
            // already listed.
            Assert.Single(list.Items);

            Editor.Workspace.ApplyCommand.Execute(null);
            Assert.False(editor.IsNew);
            // A second add proposes the same default name. That name now collides with the applied
            // one, so the new content shows the error.
            Editor.Navigate("Werkstoffe", add: true);
            Assert.StartsWith("Der Name ist bereits in der Datenbank vorhanden.", Editor.Content.Error);
            Editor.Repository.RecreateInMemory();
            Assert.Equal("Neuer Werkstoff", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void CopyFromTheListOrTheEditorNamesTheCopyAndFlagsASecondCopy()
        {
            var stahl = Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            Editor.Navigate("Werkstoffe");
            Select(List<IMaterial>(), stahl);
            // Copy works from the single selected row and proposes a name derived from the source,
            // "Kopie von Stahl".
            Editor.Workspace.CopyCommand.Execute(null);
            Assert.True(Material().IsNew);
            Assert.Equal("Kopie von Stahl", Material().NameViewModel.Value);
            Editor.Workspace.ApplyCommand.Execute(null);

            Editor.Events.GetEvent<ShowItemEvent<IMaterial>>().Publish(stahl);
            // Copying stahl again from its editor proposes the same name. The first copy was
            // already applied under that name, so the new copy shows the error and cannot be
            // applied.
            Editor.Workspace.CopyCommand.Execute(null);

            Assert.Equal("Kopie von Stahl", Material().NameViewModel.Value);
            Assert.StartsWith("Der Name ist bereits in der Datenbank vorhanden.", Editor.Content.Error);
            Assert.False(Editor.Workspace.ApplyCommand.CanExecute(null));
        }

        [Fact]
        public void DeleteAsksOnceForSeveralItemsAndForTheOpenItem()
        {
            var repository = Editor.Repository;
            var a = Editor.Saved(repository.CreateMaterial("A"));
            var b = Editor.Saved(repository.CreateMaterial("B"));
            var c = Editor.Saved(repository.CreateMaterial("C"));
            Editor.Navigate("Werkstoffe");
            var list = List<IMaterial>();
            Select(list, b, c);
            // B and C are selected. The false answer to the one question for both keeps all three
            // rows. The true answer to the repeated question deletes both, leaving only A.
            Editor.Dialogs.Answer(false, true);
            Editor.Workspace.DeleteCommand.Execute(null);
            Assert.Equal(3, list.Items.Count);
            Editor.Workspace.DeleteCommand.Execute(null);
            Assert.Same(a, list.Items.Single().Item);

            list.Items.Single().ShowCommand.Execute(null);
            // Renamed but not applied before deleting: the prompt quotes "A2", the edited name,
            // not the stored "A".
            Material().NameViewModel.Value = "A2";
            Editor.Dialogs.Answer(true);
            Editor.Workspace.DeleteCommand.Execute(null);

            Assert.Equal(new[] { "Wollen Sie wirklich die 2 ausgewählten Elemente löschen?", "Wollen Sie wirklich die 2 ausgewählten Elemente löschen?", "Wollen Sie wirklich das Element 'A2' löschen?" }, Editor.Dialogs.Messages);
            // Deleting the open item clears both the content and the last content, and the stored
            // material is gone even though its edit was never applied.
            Assert.Null(Editor.Content);
            Assert.False(Editor.Workspace.HasLastContent);
            repository.RecreateInMemory();
            Assert.Empty(repository.GetMaterials());
        }

        [Fact]
        public void FindListsNameMatchesAndAnEmptySearchShowsNothing()
        {
            Editor.Saved(Editor.Repository.CreateMaterial("Stahl"));
            var edelstahl = Editor.Saved(Editor.Repository.CreateMaterial("Edelstahl"));
            Editor.Saved(Editor.Repository.CreateMaterial("Alu"));
            Editor.Saved(Editor.Repository.CreateSheet("STAHL-20", 2));

            // The search matches names without regard to case: "stahl" finds Stahl, Edelstahl and
            // the sheet STAHL-20 but not Alu. Materials are saved Stahl first and come back as
            // Edelstahl, Stahl, so results are ordered by name. The results page offers no Add.
            Editor.Events.GetEvent<FindEvent>().Publish("stahl");
            var results = Assert.IsType<FindResultsContentViewModel>(Editor.Content);
            Assert.Equal("Suchergebnis für 'stahl'", results.Title);
            Assert.Equal(new[] { "Edelstahl", "Stahl" }, results.Materials.Items.Select(row => row.Item.Name));
            Assert.Equal("STAHL-20", results.Sheets.Items.Single().Item.Name);
            Assert.False(Editor.Workspace.AddCommand.CanExecute(null));
            results.Materials.Items.First().ShowCommand.Execute(null);
            Assert.Same(edelstahl, Material().Item);

            // An empty search still opens a results page, with the plain title and no matches
            // rather than every item.
            Editor.Events.GetEvent<FindEvent>().Publish("");
            results = Assert.IsType<FindResultsContentViewModel>(Editor.Content);
            Assert.Equal("Suchergebnis", results.Title);
            Assert.Empty(results.Materials.Items);
        }

        [Fact]
        public void ReportsAndImportReportsAreShownAsText()
        {
            // Report lines are joined with Environment.NewLine into one text. ShowImportReport
            // opens a different content type with the same joining.
            Editor.Events.GetEvent<ReportEvent>().Publish(new ReportEventArgs(ReportType.ShowReport, "Bericht", new[] { "Zeile 1", "Zeile 2" }));
            var report = Assert.IsType<ReportContentViewModel>(Editor.Content);
            Assert.Equal("Bericht", report.Title);
            Assert.Equal("Zeile 1" + Environment.NewLine + "Zeile 2", report.ReportText);

            Editor.Events.GetEvent<ReportEvent>().Publish(new ReportEventArgs(ReportType.ShowImportReport, "Import", new[] { "3 Bleche importiert" }));
            Assert.Equal("3 Bleche importiert", Assert.IsType<ImportReportContentViewModel>(Editor.Content).ReportText);
        }

        [Fact]
        public void ClosingTheApplicationIsCancelledWhenTheUserCancelsLeaving()
        {
            OpenMaterial("Stahl");
            Material().NameViewModel.Value = "Edelstahl";
            var close = new CancelEventArgs();
            // The cancel answer makes the close set Cancel on the args. Publishing the same args
            // again with Cancel still set raises no second prompt, as the single message shows.
            Editor.Dialogs.Answer("cancel", "discard");
            Editor.Events.GetEvent<CloseEvent>().Publish(close);
            Assert.True(close.Cancel);
            Editor.Events.GetEvent<CloseEvent>().Publish(close);
            Assert.Single(Editor.Dialogs.Messages);

            // With fresh args, the discard answer lets closing proceed, and the unapplied rename
            // never reaches the repository.
            close = new CancelEventArgs();
            Editor.Events.GetEvent<CloseEvent>().Publish(close);
            Assert.False(close.Cancel);
            Assert.Equal("Stahl", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void CloseContentRequestAsksAndForceClearsWithoutAsking()
        {
            OpenMaterial("Stahl");
            var editor = Material();
            // The empty name makes the content invalid. A Request close still asks the discard
            // question: false sets Cancel and keeps the editor, and true closes it.
            editor.NameViewModel.Value = "";
            var request = new CloseContentEventArgs(CloseContentRequest.Request);
            Editor.Dialogs.Answer(false, true);
            Editor.Events.GetEvent<CloseContentEvent>().Publish(request);
            Assert.True(request.Cancel);
            Assert.Same(editor, Editor.Content);
            request = new CloseContentEventArgs(CloseContentRequest.Request);
            Editor.Events.GetEvent<CloseContentEvent>().Publish(request);
            Assert.False(request.Cancel);
            Assert.Null(Editor.Content);

            Editor.Events.GetEvent<ShowItemEvent<IMaterial>>().Publish(Editor.Repository.GetMaterials().Single());
            Material().NameViewModel.Value = "Edelstahl";
            // Force closes the modified editor without asking, so the message count stays at the
            // two prompts from the Request closes.
            Editor.Events.GetEvent<CloseContentEvent>().Publish(new CloseContentEventArgs(CloseContentRequest.Force));
            Assert.Null(Editor.Content);
            Assert.Equal(2, Editor.Dialogs.Messages.Count);
            Assert.Equal("Sollen die geänderten Daten verworfen werden?", Editor.Dialogs.Messages[0]);
        }

        [Fact]
        public void UnsavedDataStateReportsAndSavesTheModifiedEditor()
        {
            // Resolved from ServiceLocator, the way another module would get it. It reports
            // unsaved data only once the open editor is modified, not merely opened.
            var state = ServiceLocator.Current.GetInstance<IUnsavedDataState>();
            Assert.False(state.HasUnsavedData);
            OpenMaterial("Stahl");
            Assert.False(state.HasUnsavedData);
            Material().NameViewModel.Value = "Edelstahl";
            Assert.True(state.HasUnsavedData);

            // Answering save makes SaveUnsavedDataRequest return true, store the edit and clear
            // the unsaved state.
            Editor.Dialogs.Answer("save");
            Assert.True(state.SaveUnsavedDataRequest());

            Assert.False(state.HasUnsavedData);
            Editor.Repository.RecreateInMemory();
            Assert.Equal("Edelstahl", Editor.Repository.GetMaterials().Single().Name);
        }

        [Fact]
        public void TheDebugPageShowsTheSheets()
        {
            var b1 = Editor.Saved(Editor.Repository.CreateSheet("B1", 1));
            var b2 = Editor.Saved(Editor.Repository.CreateSheet("B2", 2));

            Editor.Navigate("DataGrid-Spaltentest");

            var page = Assert.IsType<DebugDataGridColumnViewModel>(Editor.Content);
            // The debug page lists the sheets in the order they were saved, B1 then B2.
            Assert.Equal(new[] { b1, b2 }, page.SheetsCollection.Items.Select(row => row.Item));
        }

        /// <summary>
        /// Casts the current content to the typed list. If other content is open, the cast throws
        /// and the test fails there.
        /// </summary>
        private static ItemsCollectionViewModel<T> List<T>() where T : class, ISheetMetalData
        {
            return (ItemsCollectionViewModel<T>)((ItemsCollectionContentViewModel)Editor.Content).ItemsCollection;
        }

        /// <summary>
        /// Sets IsSelected on every row and clears the rows not passed in, so each call replaces
        /// the selection instead of adding to it.
        /// </summary>
        private static void Select<T>(ItemsCollectionViewModel<T> list, params T[] items) where T : class, ISheetMetalData
        {
            foreach (var row in list.Items)
            {
                row.IsSelected = items.Contains(row.Item);
            }
        }

        private static MaterialContentViewModel Material()
        {
            return Assert.IsType<MaterialContentViewModel>(Editor.Content);
        }

        /// <summary>
        /// Saves a material of that name and opens it as a list row would.
        /// </summary>
        private static void OpenMaterial(string name)
        {
            // Saved before it is shown, so the editor opens a stored, unmodified item; the apply,
            // cancel and delete tests rely on that starting state.
            Editor.Events.GetEvent<ShowItemEvent<IMaterial>>().Publish(Editor.Saved(Editor.Repository.CreateMaterial(name)));
        }
    }
}
