/*
 * Exercises the repository on an XML file in the temp folder: saving and reading back a linked
 * object graph, discarding unsaved edits, change tracking, add and remove events, cascading
 * removal, detached copies, field validation and the tool group pair query. Two tests check
 * persistence by building a second repository over the same file, which reads what the first one
 * saved. Each NewRepository call wires a new container behind the static service locator. Event
 * handlers are held in locals and kept alive to the end, because Prism subscriptions hold only
 * weak references by default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Tests
{
    /// <summary>
    /// The repository as the module uses it, started like the host starts it: a container with an
    /// event aggregator behind the service locator, then ModuleDataModel.Initialize.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own file; Dispose deletes
        /// it, and File.Delete does not throw when a test never saved.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        /// <summary>
        /// One aggregator per test, registered into every container the test builds, so events of
        /// each repository reach the test's subscriptions.
        /// </summary>
        private readonly IEventAggregator eventAggregator = new EventAggregator();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SavedData_IsReadBackByANewRepository()
        {
            var repository = NewRepository();
            var material = Add(repository, repository.CreateMaterial("S235"));
            var sheet = Add(repository, repository.CreateSheet("S235 2mm", 2.0));
            sheet.Material = material;
            repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating).TrySetValue(Coating.Galvanized, sheet);
            var machine = Add(repository, repository.CreateMachine("M1"));
            var group = Add(repository, repository.CreateToolPistonGroup("G1"));
            var piston = Add(repository, repository.CreateToolPiston("P1"));
            piston.ToolPistonGroup = group;
            piston.ToolLists.Add(machine.ToolList);
            var bending = Add(repository, repository.CreateMachineBending(sheet, machine));
            repository.Add(repository.CreateMachineBendingProductionRadius(bending, 90.0, 1.5));
            var formulary = Add(repository, repository.CreateFormulary());
            formulary.Shortening = "2*s";
            string message;
            // The message is not checked; the assignment links the formulary to the machine, which
            // the read-back asserts.
            formulary.TryAssignToMachine(material, machine, UnitSystemType.Metric, out message);
            repository.SaveChanges();

            // A second repository over the same file sees only what SaveChanges wrote.
            var read = NewRepository();

            var readSheet = read.GetSheets().Single();
            // Same, not Equal: references between entities resolve to the very instances the read
            // repository returns from its own collections.
            Assert.Same(read.GetMaterials().Single(), readSheet.Material);
            Assert.Equal(2.0, readSheet.Thickness);
            Assert.Equal(Coating.Galvanized, read.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating).GetValue(readSheet));
            var readMachine = read.GetMachines().Single();
            var readPiston = read.GetToolPistons().Single();
            // The tool list is created with the machine and named after it: Werkzeugliste von plus
            // the machine name.
            Assert.Equal("Werkzeugliste von M1", readMachine.ToolList.Name);
            Assert.Same(readPiston, readMachine.ToolList.ToolPistons.Single());
            Assert.Same(readPiston, read.GetToolPistonGroups().Single().ToolPistons.Single());
            var readBending = read.GetMachineBendings().Single();
            Assert.Same(readSheet, readBending.Sheet);
            Assert.Equal(1.5, readBending.MachineBendingProductionRadii.Single().ProductionRadius);
            var readFormulary = read.GetMachineFormularies().Single();
            Assert.Same(readMachine, readFormulary.Machine);
            Assert.Equal("2*s", readFormulary.Shortening);
            // Entities just read count as unchanged.
            Assert.False(read.HasChanges(readBending));
        }

        [Fact]
        public void RecreateInMemory_DiscardsUnsavedEdits_AndLoadEntityGivesTheNewInstance()
        {
            var repository = NewRepository();
            var material = Add(repository, repository.CreateMaterial("A"));
            repository.SaveChanges();
            material.Name = "B";
            var sheet = Add(repository, repository.CreateSheet("unsaved", 1.0));

            // Reloads from the file: the rename to B is lost and the unsaved sheet disappears.
            repository.RecreateInMemory();

            // LoadEntity maps an instance from before the reload to its new counterpart, and gives
            // null for one that was never saved.
            var reloaded = repository.LoadEntity(material);
            Assert.NotSame(material, reloaded);
            Assert.Same(repository.GetMaterials().Single(), reloaded);
            Assert.Equal("A", reloaded.Name);
            Assert.Null(repository.LoadEntity(sheet));
            Assert.Empty(repository.GetSheets());
        }

        [Fact]
        public void HasChanges_CountsNewEntities_SeesEditsInsidePropertyChanged_AndClearsOnSave()
        {
            var repository = NewRepository();
            var material = Add(repository, repository.CreateMaterial("A"));
            // An added but unsaved entity counts as changed; SaveChanges clears that.
            Assert.True(repository.HasChanges(material));

            repository.SaveChanges();
            Assert.False(repository.HasChanges(material));

            var seen = new List<bool>();
            // The handler asks during PropertyChanged; recording true shows the edit is already
            // tracked when the event is raised.
            material.PropertyChanged += (sender, args) => seen.Add(repository.HasChanges(material));
            material.IsDefaultMaterial = true;
            Assert.Equal(new[] { true }, seen);
        }

        [Fact]
        public void AddAndRemove_PublishEvents_AndKeepCollectionsAndNavigationsInStep()
        {
            var repository = NewRepository();
            var added = new List<IMachineBendingZShortening>();
            var deleted = new List<IMachineBendingZShortening>();
            // Held in locals and passed to GC.KeepAlive at the end, since Prism subscriptions
            // reference the handler only weakly by default and a collected handler would miss the
            // events.
            Action<IMachineBendingZShortening> onAdded = added.Add;
            Action<IMachineBendingZShortening> onDeleted = deleted.Add;
            eventAggregator.GetEvent<ItemAddedEvent<IMachineBendingZShortening>>().Subscribe(onAdded);
            eventAggregator.GetEvent<ItemDeletedEvent<IMachineBendingZShortening>>().Subscribe(onDeleted);
            var bending = Add(repository, repository.CreateMachineBending(null, null));

            var row = repository.CreateMachineBendingZShortening(bending, 0.0, 0.0);
            // Creating a row names its parent but does not attach it; only Add puts it into the
            // parent's collection and publishes the added event.
            Assert.Empty(bending.MachineBendingZShortenings);
            repository.Add(row);
            Assert.Equal(new[] { row }, added);
            Assert.Same(row, bending.MachineBendingZShortenings.Single());

            // Remove detaches the row from its parent and publishes the deleted event.
            repository.Remove(row);
            Assert.Equal(new[] { row }, deleted);
            Assert.Empty(bending.MachineBendingZShortenings);

            var group = Add(repository, repository.CreateToolDieGroup("G"));
            var die = Add(repository, repository.CreateToolDie("D"));
            var machine = Add(repository, repository.CreateMachine("M"));
            // Setting a navigation or editing a many-to-many collection updates the inverse
            // collection on the other side, in both directions.
            die.ToolDieGroup = group;
            die.ToolLists.Add(machine.ToolList);
            Assert.Same(die, group.ToolDies.Single());
            Assert.Same(die, machine.ToolList.ToolDies.Single());
            die.ToolLists.Remove(machine.ToolList);
            Assert.Empty(machine.ToolList.ToolDies);
            GC.KeepAlive(onAdded);
            GC.KeepAlive(onDeleted);
        }

        [Fact]
        public void Remove_TakesOwnedAndDependentEntitiesAlong_AndClearsReferencesToTheRemovedEntity()
        {
            var repository = NewRepository();
            var material = Add(repository, repository.CreateMaterial("A"));
            var sheet = repository.CreateSheet("S", 1.0);
            sheet.Material = material;
            Add(repository, sheet);
            var machine = Add(repository, repository.CreateMachine("M"));
            var piston = Add(repository, repository.CreateToolPiston("P"));
            piston.ToolLists.Add(machine.ToolList);
            var bending = Add(repository, repository.CreateToolGroupBending(sheet, null, null));
            var row = repository.CreateToolGroupBendingMeasurements(bending, 90.0, 1.0, 2.0);
            repository.Add(row);
            var deleted = new List<IToolGroupBendingMeasurements>();
            Action<IToolGroupBendingMeasurements> onDeleted = deleted.Add;
            // Subscribed only after setup, so deleted records just what the removal of the
            // material takes along.
            eventAggregator.GetEvent<ItemDeletedEvent<IToolGroupBendingMeasurements>>().Subscribe(onDeleted);

            // Removing the material cascades: the sheet that uses it, the bending of that sheet
            // and the bending's row are removed, and the row's deletion is published.
            repository.Remove(material);
            Assert.Empty(repository.GetSheets());
            Assert.Empty(repository.GetToolGroupBendings());
            Assert.Equal(new[] { row }, deleted);
            // Removing a machine removes its own tool list and drops that list from the piston's
            // tool lists, while the piston stays.
            repository.Remove(machine);
            Assert.Empty(piston.ToolLists);
            repository.SaveChanges();

            var read = NewRepository();
            Assert.Empty(read.GetSheets());
            Assert.Empty(read.GetToolGroupBendings());
            // LoadEntity on the read repository gives null for removed entities, matched from
            // instances of the first repository.
            Assert.Null(read.LoadEntity(row));
            Assert.Null(read.LoadEntity(machine.ToolList));
            Assert.Empty(read.GetToolPistons().Single().ToolLists);
            GC.KeepAlive(onDeleted);
        }

        [Fact]
        public void Copy_IsDetached_DeepForBendingRows_AndGivesAMachineItsOwnToolList()
        {
            var repository = NewRepository();
            var bending = Add(repository, repository.CreateMachineBending(null, null));
            var radius = repository.CreateMachineBendingProductionRadius(bending, 90.0, 1.5);
            repository.Add(radius);
            repository.Add(repository.CreateMachineBendingShortening(bending, 90.0, 1.0, 0.5));
            var machine = Add(repository, repository.CreateMachine("M"));

            // The copy is detached: it is not in the repository, and its rows are new instances
            // carrying the same values.
            var copy = bending.Copy();
            var copiedRadius = copy.MachineBendingProductionRadii.Single();
            Assert.NotSame(radius, copiedRadius);
            Assert.Equal(1.5, copiedRadius.ProductionRadius);
            Assert.Equal(0.5, copy.MachineBendingShortenings.Single().Shortening);
            Assert.Single(repository.GetMachineBendings());

            repository.Add(copy);
            // Adding the copied row keeps it in the copy's collection and leaves the original
            // bending's row untouched.
            repository.Add(copiedRadius);
            Assert.Same(copiedRadius, copy.MachineBendingProductionRadii.Single());
            Assert.Same(radius, bending.MachineBendingProductionRadii.Single());

            // A copied machine gets a new tool list of its own, named from the machine name M.
            var machineCopy = machine.Copy();
            Assert.NotSame(machine.ToolList, machineCopy.ToolList);
            Assert.Equal("Werkzeugliste von M", machineCopy.ToolList.Name);
        }

        [Fact]
        public void Entities_CheckTheirOwnFields()
        {
            var repository = NewRepository();
            // Validation works before Add: an empty name and zero thickness give messages, and a
            // missing material gives its German text.
            var sheet = repository.CreateSheet("", 0.0);
            Assert.NotEmpty(sheet["Name"]);
            Assert.NotEmpty(sheet["Thickness"]);
            Assert.Equal("Der Werkstoff muss festgelegt werden.", sheet["Material"]);
            sheet.Name = "S";
            sheet.Thickness = 1.0;
            sheet.Material = repository.CreateMaterial("A");
            // Error is empty once all fields are valid; the material need not be in the
            // repository.
            Assert.Equal("", sheet.Error);

            var formulary = repository.CreateFormulary();
            // An empty K factor is accepted; a formula that does not parse, such as r +, is
            // reported.
            Assert.Equal("", formulary["KFactor"]);
            Assert.NotEmpty(formulary["Material"]);
            formulary.KFactor = "r +";
            Assert.NotEmpty(formulary["KFactor"]);

            string message;
            // Assigning to no material fails with a message; a real material succeeds, clears the
            // Material error and sets Assignment to Material.
            Assert.False(formulary.TryAssignToMaterial(null, UnitSystemType.Metric, out message));
            Assert.NotEmpty(message);
            Assert.True(formulary.TryAssignToMaterial(repository.CreateMaterial("A"), UnitSystemType.Metric, out message));
            Assert.Equal("", message);
            Assert.Equal("", formulary["Material"]);
            Assert.Equal(FormularyAssignment.Material, formulary.Assignment);
        }

        [Fact]
        public void GetToolGroupPairs_FindsThePairsOfMatchingSheetsOnly()
        {
            var repository = NewRepository();
            var material = Add(repository, repository.CreateMaterial("Alu"));
            var sheet = Add(repository, repository.CreateSheet("Alu 2", 2.0));
            sheet.Material = material;
            var coating = repository.GetAttributeDefinition(MelradexAttributeDefinitionType.SheetCoating);
            coating.TrySetValue(Coating.Painted, sheet);
            var pistonGroup = Add(repository, repository.CreateToolPistonGroup("O"));
            var dieGroup = Add(repository, repository.CreateToolDieGroup("U"));
            Add(repository, repository.CreateToolGroupBending(sheet, pistonGroup, dieGroup));
            Add(repository, repository.CreateToolGroupBending(sheet, pistonGroup, dieGroup));

            // Thickness 2.0 + 1e-7 is within the tolerance 1e-6 of the sheet's 2.0, so it matches;
            // the two bendings with the same group pair give one pair, as Single shows.
            var pair = repository.GetToolGroupPairs("Alu", 2.0 + 1e-7, 1e-6, Coating.Painted, FoilType.FoilTypeNone, false, UnitSystemType.Metric).Single();
            Assert.Same(pistonGroup, pair.ToolPistonGroup);
            Assert.Same(dieGroup, pair.ToolDieGroup);
            // A coating that differs finds nothing, and 2.1 lies 0.1 off, far beyond 1e-6.
            Assert.Empty(repository.GetToolGroupPairs("Alu", 2.0, 1e-6, Coating.CoatingNone, FoilType.FoilTypeNone, false, UnitSystemType.Metric));
            Assert.Empty(repository.GetToolGroupPairs("Alu", 2.1, 1e-6, Coating.Painted, FoilType.FoilTypeNone, false, UnitSystemType.Metric));

            // Clearing the coating stores CoatingNone, which the query then matches.
            coating.TrySetValue(null, sheet);
            Assert.Equal(Coating.CoatingNone, coating.GetValue(sheet));
            Assert.Single(repository.GetToolGroupPairs("Alu", 2.0, 1e-6, Coating.CoatingNone, FoilType.FoilTypeNone, false, UnitSystemType.Metric));
        }

        private static T Add<T>(IRepository repository, T entity) where T : ISheetMetalData
        {
            repository.Add(entity);
            return entity;
        }

        private IRepository NewRepository()
        {
            // A new container on each call; SetLocatorProvider makes the static
            // ServiceLocator.Current answer from it, so lookups after this call go to the latest
            // container.
            var container = new UnityContainer();
            var serviceLocator = new UnityServiceLocator(container.Inner);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            container.RegisterInstance(typeof(IEventAggregator), null, eventAggregator);
            new ModuleDataModel(path).Initialize();
            // Resolved by the name LocalContext; the stub container does not fall back to an
            // unnamed registration, so the name must match.
            return ServiceLocator.Current.GetInstance<IRepository>("LocalContext");
        }
    }
}
