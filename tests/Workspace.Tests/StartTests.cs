/*
 * Exercises the editor's starting paths through the shared Editor fixture from EditorTest: items
 * are seeded in the repository and saved, content is opened by a navigator label or by publishing
 * ShowItemEvent, and the resulting Editor.Content is checked by type. The second test keeps one
 * sheet editor open and changes host-level settings under it. It checks that the displayed
 * thickness and the command availability follow those settings without reopening anything.
 */
using System.Linq;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.ItemsCollections;
using Xunit;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    /// <summary>
    /// The start: the navigator opens lists from the repository, and the host's edit switch and
    /// length unit reach an open editor.
    /// </summary>
    public class StartTests : EditorTest
    {
        [Fact]
        public void NavigatorOpensTheMaterialListSortedByName()
        {
            var repository = Editor.Repository;
            // Saved as S10 then S2, so neither insertion order nor an ordinal string comparison
            // (where "S10" sorts before "S2") yields the expected S2, S10.
            Editor.Saved(repository.CreateMaterial("S10"));
            Editor.Saved(repository.CreateMaterial("S2"));

            Editor.Navigate("Werkstoffe");

            var content = Assert.IsType<ItemsCollectionContentViewModel>(Editor.Content);
            Assert.Equal("Werkstoffe", content.Title);
            var list = Assert.IsType<MaterialsCollectionViewModel>(content.ItemsCollection);
            Assert.Equal(new[] { "S2", "S10" }, list.Items.Select(row => ((MaterialViewModel)row).Name.ToString()));
        }

        [Fact]
        public void HostSettingsChangeWhatAnOpenEditorShowsAndAllows()
        {
            var sheet = Editor.Saved(Editor.Repository.CreateSheet("Blech", 25.4));
            Editor.Events.GetEvent<ShowItemEvent<ISheet>>().Publish(sheet);
            var editor = Assert.IsType<SheetContentViewModel>(Editor.Content);
            // 25.4 mm is exactly one inch, so switching LengthUnit to Inch must show "1 in". The
            // comma in "25,4" is the decimal separator of the culture the formatting runs under.
            Assert.Equal("25,4 mm", editor.ThicknessViewModel.Value);
            Assert.True(editor.AddMachineBendingCommand.CanExecute(null));

            Editor.Settings.LengthUnit = PhysicalUnit.Inch;
            Assert.Equal("1 in", editor.ThicknessViewModel.Value);

            // Turning editing off must disable the command of the editor that is already open and
            // also the add command of the first navigator node, so view models that already exist
            // react to the switch.
            Editor.EditState.IsEditingEnabled = false;
            Assert.False(editor.AddMachineBendingCommand.CanExecute(null));
            Assert.False(Editor.Workspace.NavigatorContent.Items.OfType<ModuleWorkspace.ViewModels.NavigatorItems.NavigatorItemNodeViewModel>().First().Item.AddCommand.CanExecute(null));
        }
    }
}
