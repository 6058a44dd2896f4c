/*
 * Repository keeps every entity in one list plus a dictionary by Key, and a snapshot of each
 * entity's GetState string taken at load or save. The constructor builds the serializer and three
 * built-in attribute definitions, then Load reads the file. Create methods only set Context; an
 * entity joins the list, the queries and the file after Add. Remove cascades through owned and
 * dependent entities before publishing. HasChanges compares stored and current state strings.
 * RecreateInMemory reloads everything, and afterwards LoadEntity maps old instances to new ones by
 * Key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel
{
    /// <summary>
    /// The data in memory, saved to one XML data file (DataContractSerializer, object graph kept);
    /// a missing file means no data. Change tracking compares an entity with the state it had when
    /// last saved or read, so it sees every change at once.
    /// </summary>
    public class Repository : IRepository
    {
        /// <summary>
        /// Keys are boxed enum values. Enum equality compares type as well as value, so a Coating
        /// entry and a FoilType entry never collide, even where their underlying numbers match.
        /// </summary>
        private static readonly Dictionary<Enum, string> bitmaskNames = new Dictionary<Enum, string>
        {
            { Coating.CoatingNone, "Keine Beschichtung" },
            { Coating.Galvanized, "Verzinkt" },
            { Coating.Painted, "Lackiert" },
            { FoilType.FoilTypeNone, "Keine Folie" },
            { FoilType.FoilOneSide, "Einseitig foliert" },
            { FoilType.FoilBothSides, "Beidseitig foliert" }
        };

        private readonly string dataFilePath;
        private readonly IEventAggregator eventAggregator;
        private readonly DataContractSerializer serializer;
        /// <summary>
        /// Built-in definitions live only here. They are not in entities, so they are never saved
        /// and are rebuilt by each constructor.
        /// </summary>
        private readonly Dictionary<MelradexAttributeDefinitionType, AttributeDefinition> attributeDefinitions;
        /// <summary>
        /// Holds all entities in a shared order. SaveChanges writes the list as it is, and the Get
        /// queries return entities in this order.
        /// </summary>
        private List<Entity> entities;
        /// <summary>
        /// Must hold the same entities as the list. Add and Remove update both, and Load rebuilds
        /// both.
        /// </summary>
        private Dictionary<Guid, Entity> entitiesByKey;
        /// <summary>
        /// Maps each Key to its GetState string at the last save or load. An entity missing here
        /// counts as changed.
        /// </summary>
        private Dictionary<Guid, string> savedStates;

        public Repository(string dataFilePath)
        {
            this.dataFilePath = dataFilePath;
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // The known types are every concrete Entity subclass in this assembly plus the two
            // enums. They are needed because fields are declared as interfaces or object (ISheet,
            // or attribute values in Dictionary<string, object>), so the serializer must be told
            // the runtime types.
            var knownTypes = typeof(Entity).Assembly.GetTypes().Where(type => typeof(Entity).IsAssignableFrom(type) && !type.IsAbstract)
                .Concat(new[] { typeof(Coating), typeof(FoilType) });
            // PreserveObjectReferences writes a shared entity once and reads it back as one
            // instance. A material used by two sheets stays one object, so reference comparisons
            // such as tool.ToolPistonGroup == this keep working after Load.
            serializer = new DataContractSerializer(typeof(List<Entity>), new DataContractSerializerSettings { KnownTypes = knownTypes, PreserveObjectReferences = true });
            attributeDefinitions = new Dictionary<MelradexAttributeDefinitionType, AttributeDefinition>
            {
                { MelradexAttributeDefinitionType.SheetCoating, BuiltInDefinition(MelradexAttributeDefinitionType.SheetCoating, "Beschichtung", Coating.CoatingNone) },
                { MelradexAttributeDefinitionType.SheetFoilType, BuiltInDefinition(MelradexAttributeDefinitionType.SheetFoilType, "Folie", FoilType.FoilTypeNone) },
                { MelradexAttributeDefinitionType.SheetScratchFree, BuiltInDefinition(MelradexAttributeDefinitionType.SheetScratchFree, "Kratzfrei", false) }
            };
            // Runs last because it needs the serializer built above.
            Load();
        }

        /// <summary>
        /// Nothing is detected in the background: HasChanges compares with the saved state when
        /// asked, so switching this off and on during bulk edits changes nothing.
        /// </summary>
        public bool AutoDetectChangesEnabled { get; set; } = true;

        internal IEnumerable<Entity> Entities
        {
            get { return entities; }
        }

        #region Queries

        public ICollection<IMaterial> GetMaterials()
        {
            // Each Get call returns a new list, so adding to or removing from it does not change
            // the repository; changes go through Add and Remove.
            return Get<IMaterial>();
        }

        public ICollection<ISheet> GetSheets()
        {
            return Get<ISheet>();
        }

        public ICollection<IMachine> GetMachines()
        {
            return Get<IMachine>();
        }

        public ICollection<IToolPiston> GetToolPistons()
        {
            return Get<IToolPiston>();
        }

        public ICollection<IToolDie> GetToolDies()
        {
            return Get<IToolDie>();
        }

        public ICollection<IToolPistonGroup> GetToolPistonGroups()
        {
            return Get<IToolPistonGroup>();
        }

        public ICollection<IToolDieGroup> GetToolDieGroups()
        {
            return Get<IToolDieGroup>();
        }

        public ICollection<IDefaultToolPair> GetDefaultToolPairs()
        {
            return Get<IDefaultToolPair>();
        }

        public ICollection<IMachineBending> GetMachineBendings()
        {
            return Get<IMachineBending>();
        }

        public ICollection<IToolGroupBending> GetToolGroupBendings()
        {
            return Get<IToolGroupBending>();
        }

        public ICollection<IFormulary> GetMaterialFormularies()
        {
            // A formulary appears only in the list that matches its Assignment.
            return GetFormularies(FormularyAssignment.Material);
        }

        public ICollection<IFormulary> GetMachineFormularies()
        {
            return GetFormularies(FormularyAssignment.Machine);
        }

        public ICollection<IFormulary> GetToolGroupCombinationFormularies()
        {
            return GetFormularies(FormularyAssignment.ToolGroupCombination);
        }

        public IAttributeDefinition GetAttributeDefinition(MelradexAttributeDefinitionType type)
        {
            // Only the three built-in types are keys; any other value throws KeyNotFoundException.
            return attributeDefinitions[type];
        }

        /// <summary>
        /// The German name of a Coating or FoilType value.
        /// </summary>
        public string GetNameForBitmaskValue(Enum value)
        {
            // Only the six listed values have names; any other value throws KeyNotFoundException.
            return bitmaskNames[value];
        }

        /// <summary>
        /// The distinct group pairs of the tool group bendings whose sheet has the material name, a
        /// thickness within precision, the three attribute values and the unit system.
        /// </summary>
        public IEnumerable<IToolGroupPair> GetToolGroupPairs(string materialName, double thickness, double precision, Coating coating, FoilType foilType, bool scratchFree, UnitSystemType unitSystem)
        {
            // Example with thickness 2.0 and precision 0.05: a sheet of 2.04 matches, since the
            // difference is 0.04, while one of 2.06 does not. Material names compare
            // case-sensitively under the current culture. Bendings lacking a group, a sheet or a
            // material are skipped. The three attribute values are compared as boxed objects
            // through Equals. Tuples compare their items, so several bendings with the same two
            // groups yield one ToolGroupPair.
            return GetToolGroupBendings()
                .Where(bending => bending.ToolPistonGroup != null && bending.ToolDieGroup != null && bending.Sheet != null && bending.Sheet.Material != null
                    && string.Equals(bending.Sheet.Material.Name, materialName, StringComparison.CurrentCulture)
                    && Math.Abs(bending.Sheet.Thickness - thickness) <= precision
                    && Equals(attributeDefinitions[MelradexAttributeDefinitionType.SheetCoating].GetValue(bending.Sheet), coating)
                    && Equals(attributeDefinitions[MelradexAttributeDefinitionType.SheetFoilType].GetValue(bending.Sheet), foilType)
                    && Equals(attributeDefinitions[MelradexAttributeDefinitionType.SheetScratchFree].GetValue(bending.Sheet), scratchFree)
                    && bending.Sheet.AllowedUnitSystem == unitSystem)
                .Select(bending => Tuple.Create(bending.ToolPistonGroup, bending.ToolDieGroup))
                .Distinct()
                .Select(pair => new ToolGroupPair(pair.Item1, pair.Item2))
                .ToList();
        }

        /// <summary>
        /// The built-in definitions and the created ones of the owner type.
        /// </summary>
        internal IEnumerable<IAttributeDefinition> GetAttributeDefinitions(Type ownerType)
        {
            // Built-ins come first. A created definition counts only once it has been added, since
            // the query reads entities, and it matches when its OwnerTypeName equals the full name
            // of ownerType.
            return attributeDefinitions.Values.Concat(entities.OfType<AttributeDefinition>().Where(definition => definition.OwnerTypeName == ownerType.FullName));
        }

        #endregion

        #region Create

        public IMaterial CreateMaterial(string name)
        {
            // Like every Create method, this only sets Context. Until Add and SaveChanges, the
            // entity is in no query, is not saved, and HasChanges reports true for it.
            return Attach(new Material(name));
        }

        public ISheet CreateSheet(string name, double thickness)
        {
            return Attach(new Sheet(name, thickness));
        }

        public IMachine CreateMachine(string name)
        {
            return Attach(new Machine(name));
        }

        public IToolPiston CreateToolPiston(string name)
        {
            return Attach(new ToolPiston(name));
        }

        public IToolDie CreateToolDie(string name)
        {
            return Attach(new ToolDie(name));
        }

        public IToolPistonGroup CreateToolPistonGroup(string name)
        {
            return Attach(new ToolPistonGroup(name));
        }

        public IToolDieGroup CreateToolDieGroup(string name)
        {
            return Attach(new ToolDieGroup(name));
        }

        public IFormulary CreateFormulary()
        {
            return Attach(new Formulary());
        }

        public IMachineBending CreateMachineBending(ISheet sheet, IMachine machine)
        {
            return Attach(new MachineBending(sheet, machine));
        }

        public IToolGroupBending CreateToolGroupBending(ISheet sheet, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup)
        {
            return Attach(new ToolGroupBending(sheet, toolPistonGroup, toolDieGroup));
        }

        public IDefaultToolPair CreateDefaultToolPair(ISheet sheet, IToolPiston toolPiston, IToolDie toolDie)
        {
            return Attach(new DefaultToolPair(sheet, toolPiston, toolDie));
        }

        public IMachineBendingShortening CreateMachineBendingShortening(IMachineBending parent, double inclusiveAngle, double radius, double shortening)
        {
            // The parent is cast to the concrete class, so an IMachineBending from another
            // implementation throws InvalidCastException.
            return Attach(new MachineBendingShortening((MachineBending)parent, inclusiveAngle, radius, shortening));
        }

        public IMachineBendingProductionRadius CreateMachineBendingProductionRadius(IMachineBending parent, double inclusiveAngle, double productionRadius)
        {
            return Attach(new MachineBendingProductionRadius((MachineBending)parent, inclusiveAngle, productionRadius));
        }

        public IMachineBendingZShortening CreateMachineBendingZShortening(IMachineBending parent, double offset, double zShortening)
        {
            return Attach(new MachineBendingZShortening((MachineBending)parent, offset, zShortening));
        }

        public IToolGroupBendingMeasurements CreateToolGroupBendingMeasurements(IToolGroupBending parent, double inclusiveAngle, double productionRadius, double shortening)
        {
            return Attach(new ToolGroupBendingMeasurements((ToolGroupBending)parent, inclusiveAngle, productionRadius, shortening));
        }

        public IAttributeDefinition CreateAttributeDefinition(string name, object value, Type ownerType)
        {
            // Passes null and false where BuiltInDefinition passes the type name and true.
            return Attach(new AttributeDefinition(null, name, value, ownerType, false));
        }

        #endregion

        #region Change tracking

        /// <summary>
        /// Adds the entity (a machine with its tool list) and publishes ItemAddedEvent; a row also
        /// goes into its owner's collection. An entity already added is left as it is.
        /// </summary>
        public void Add(ISheetMetalData entity)
        {
            var added = (Entity)entity;
            // Duplicate keys are ignored. This also makes the recursive call for a machine's tool
            // list harmless when the list is already present, as it is after Load.
            if (entitiesByKey.ContainsKey(added.Key))
            {
                return;
            }

            added.Context = this;
            entities.Add(added);
            entitiesByKey.Add(added.Key, added);
            added.OnAdded();
            added.Publish(eventAggregator, true);

            var machine = added as Machine;
            if (machine?.ToolList != null)
            {
                // The tool list is added after the machine's own event is published, so listeners
                // see the machine first.
                Add(machine.ToolList);
            }
        }

        /// <summary>
        /// Removes the entity with what it owns and publishes ItemDeletedEvent. The remaining
        /// entities drop their references to it, so it does not come back on save. An entity not
        /// in the repository is ignored.
        /// </summary>
        public void Remove(ISheetMetalData entity)
        {
            var removed = (Entity)entity;
            // Removing the key first also guards the recursion below: a second Remove of the same
            // entity, reached through another path, returns at once.
            if (!entitiesByKey.Remove(removed.Key))
            {
                return;
            }

            entities.Remove(removed);
            // ToList takes a snapshot, since the recursive removals may change the collections
            // that Owned reads.
            foreach (var owned in removed.Owned.ToList())
            {
                Remove(owned);
            }

            // A sheet needs its material, and tool-related measurements are listed by their
            // sheet's name, so both go with what they need.
            foreach (var dependent in entities.Where(other => (other as Sheet)?.Material == removed || (other as ToolGroupBending)?.Sheet == removed).ToList())
            {
                // The cascade chains: removing a material removes each sheet using it, each of
                // those sheets removes its ToolGroupBendings, and each of those removes its
                // measurements through Owned.
                Remove(dependent);
            }

            // A row is referenced only by its owner.
            foreach (var remaining in removed.Owner != null ? new[] { removed.Owner } : entities.ToArray())
            {
                // For a row, only its owner gets Detach. For anything else, every remaining entity
                // is asked, including ones that never referenced it.
                remaining.Detach(removed);
            }

            // Published last, after owned and dependent entities have published their own
            // removals.
            removed.Publish(eventAggregator, false);
        }

        public void SaveChanges()
        {
            // XmlWriter.Create with a path creates or overwrites the file; the whole list is
            // written every time.
            using (var writer = XmlWriter.Create(dataFilePath, new XmlWriterSettings { Indent = true }))
            {
                serializer.WriteObject(writer, entities);
            }

            // The snapshot is taken only after WriteObject returns. If writing throws, the
            // previous saved states stay, and HasChanges keeps reporting the unsaved entities.
            savedStates = entities.ToDictionary(entity => entity.Key, entity => entity.GetState());
        }

        /// <summary>
        /// True when the entity differs from its saved state or was never saved.
        /// </summary>
        public bool HasChanges<T>(T entity) where T : class, ISheetMetalData
        {
            // The double cast lets T be any ISheetMetalData class; one that is not an Entity
            // throws InvalidCastException.
            var current = (Entity)(object)entity;
            string state;
            // Example: a material from CreateMaterial that was added but not yet saved has no
            // entry, so the result is true. After SaveChanges it is false until a change alters
            // GetState.
            return !savedStates.TryGetValue(current.Key, out state) || state != current.GetState();
        }

        /// <summary>
        /// The current instance with the entity's key, or null when it is gone.
        /// </summary>
        public T LoadEntity<T>(T entity) where T : class, ISheetMetalData
        {
            Entity current;
            // A null argument gives null. A key found with an entity not assignable to T also
            // gives null, through as.
            return entity != null && entitiesByKey.TryGetValue(((Entity)(object)entity).Key, out current) ? current as T : null;
        }

        /// <summary>
        /// Reads the data file again: all entities are new instances, unsaved changes are gone.
        /// </summary>
        public void RecreateInMemory()
        {
            // Publishes no events. Instances held elsewhere keep their old state but are no longer
            // in the repository; LoadEntity finds their replacements.
            Load();
        }

        #endregion

        private static AttributeDefinition BuiltInDefinition(MelradexAttributeDefinitionType type, string name, object defaultValue)
        {
            return new AttributeDefinition(type.ToString(), name, defaultValue, typeof(Sheet), true);
        }

        private T Attach<T>(T entity) where T : Entity
        {
            entity.Context = this;
            return entity;
        }

        private ICollection<T> Get<T>()
        {
            return entities.OfType<T>().ToList();
        }

        private ICollection<IFormulary> GetFormularies(FormularyAssignment assignment)
        {
            return entities.OfType<IFormulary>().Where(formulary => formulary.Assignment == assignment).ToList();
        }

        private void Load()
        {
            entities = new List<Entity>();
            // A missing file leaves the list empty, so the first save creates the file.
            if (File.Exists(dataFilePath))
            {
                using (var stream = File.OpenRead(dataFilePath))
                {
                    entities = (List<Entity>)serializer.ReadObject(stream);
                }
            }

            // ToDictionary throws ArgumentException if two entities in the file share a Key.
            entitiesByKey = entities.ToDictionary(entity => entity.Key);
            // Freshly read entities count as unchanged, since their saved state equals their
            // current one.
            savedStates = entities.ToDictionary(entity => entity.Key, entity => entity.GetState());
            foreach (var entity in entities)
            {
                // Every loaded entity gets this repository as Context, which the group and
                // tool-list queries and Sheet's attribute definitions read.
                entity.Context = this;
            }
        }
    }
}
