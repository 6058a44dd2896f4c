using System;
using System.Collections.Generic;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces
{
    /// <summary>
    /// Every entity of the data: it reports changes under its exact property names and checks its
    /// own fields.
    /// </summary>
    public interface ISheetMetalData : INotifyErrorAndPropertyChanged
    {
    }

    public interface IHasName
    {
        string Name { get; set; }
    }

    public interface IHasAttributes
    {
        ICollection<IAttributeDefinition> GetAllAttributeDefinitions();
    }

    /// <summary>
    /// An attribute of an owner type; the value is kept per owner, and null resets it to the
    /// default value.
    /// </summary>
    public interface IAttributeDefinition : ISheetMetalData
    {
        string Name { get; }

        bool IsMelradexAttributeDefinition { get; }

        object GetValue(IHasAttributes owner);

        bool TrySetValue(object value, IHasAttributes owner);

        bool IsDefaultValue(object value);
    }

    public interface IMaterial : ISheetMetalData, IHasName
    {
        bool IsDefaultMaterial { get; set; }

        ICollection<string> CadMaterialNames { get; set; }

        IMaterial Copy();
    }

    public interface ISheet : ISheetMetalData, IHasName, IHasAttributes
    {
        /// <summary>
        /// In system length units.
        /// </summary>
        double Thickness { get; set; }

        IMaterial Material { get; set; }

        UnitSystemType AllowedUnitSystem { get; set; }

        ISheet Copy();
    }

    public interface ITool : ISheetMetalData, IHasName
    {
        ICollection<IToolList> ToolLists { get; }
    }

    public interface IToolPiston : ITool
    {
        IToolPistonGroup ToolPistonGroup { get; set; }

        IToolPiston Copy();
    }

    public interface IToolDie : ITool
    {
        IToolDieGroup ToolDieGroup { get; set; }

        IToolDie Copy();
    }

    /// <summary>
    /// The tools of one machine; membership is edited through ITool.ToolLists.
    /// </summary>
    public interface IToolList : ISheetMetalData, IHasName
    {
        IEnumerable<IToolPiston> ToolPistons { get; }

        IEnumerable<IToolDie> ToolDies { get; }
    }

    public interface IToolPistonGroup : ISheetMetalData, IHasName
    {
        IEnumerable<IToolPiston> ToolPistons { get; }

        IToolPistonGroup Copy();
    }

    public interface IToolDieGroup : ISheetMetalData, IHasName
    {
        IEnumerable<IToolDie> ToolDies { get; }

        IToolDieGroup Copy();
    }

    public interface IMachine : ISheetMetalData, IHasName
    {
        bool IsDefaultMachine { get; set; }

        MachineBendType MachineBendType { get; }

        IToolList ToolList { get; }

        IMachine Copy();
    }

    /// <summary>
    /// Machine-related measurements of one sheet on one machine.
    /// </summary>
    public interface IMachineBending : ISheetMetalData
    {
        ISheet Sheet { get; set; }

        IMachine Machine { get; set; }

        ICollection<IMachineBendingShortening> MachineBendingShortenings { get; }

        ICollection<IMachineBendingProductionRadius> MachineBendingProductionRadii { get; }

        ICollection<IMachineBendingZShortening> MachineBendingZShortenings { get; }

        IMachineBending Copy();
    }

    /// <summary>
    /// One cell of the shortening table: angle row, radius column, shortening value.
    /// </summary>
    public interface IMachineBendingShortening : ISheetMetalData
    {
        double InclusiveAngle { get; }

        double Radius { get; }

        double? Shortening { get; }
    }

    public interface IMachineBendingProductionRadius : ISheetMetalData
    {
        double InclusiveAngle { get; set; }

        double ProductionRadius { get; set; }
    }

    public interface IMachineBendingZShortening : ISheetMetalData
    {
        double Offset { get; set; }

        double ZShortening { get; set; }
    }

    /// <summary>
    /// Tool-related measurements of one sheet with one upper and one lower tool group.
    /// </summary>
    public interface IToolGroupBending : ISheetMetalData
    {
        ISheet Sheet { get; set; }

        IToolPistonGroup ToolPistonGroup { get; set; }

        IToolDieGroup ToolDieGroup { get; set; }

        ICollection<IToolGroupBendingMeasurements> ToolGroupBendingMeasurements { get; }

        IToolGroupBending Copy();
    }

    public interface IToolGroupBendingMeasurements : ISheetMetalData
    {
        double InclusiveAngle { get; set; }

        double ProductionRadius { get; set; }

        double Shortening { get; set; }
    }

    public interface IDefaultToolPair : ISheetMetalData
    {
        IMachine Machine { get; set; }

        ISheet Sheet { get; set; }

        IToolPiston ToolPiston { get; set; }

        IToolDie ToolDie { get; set; }

        IDefaultToolPair Copy();
    }

    /// <summary>
    /// The formulas of a material, or of a material on a machine or with a tool group pair.
    /// References are set only through TryAssignTo*, which gives its problem text in message
    /// (empty on success).
    /// </summary>
    public interface IFormulary : ISheetMetalData
    {
        FormularyAssignment Assignment { get; }

        IMaterial Material { get; }

        IMachine Machine { get; }

        IToolPistonGroup ToolPistonGroup { get; }

        IToolDieGroup ToolDieGroup { get; }

        string Shortening { get; set; }

        string ZShortening { get; set; }

        string KFactor { get; set; }

        string ProductionRadius { get; set; }

        bool TryAssignToMaterial(IMaterial material, UnitSystemType unitSystem, out string message);

        bool TryAssignToMachine(IMaterial material, IMachine machine, UnitSystemType unitSystem, out string message);

        bool TryAssignToToolGroupCombination(IMaterial material, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup, UnitSystemType unitSystem, out string message);

        IFormulary Copy();
    }

    /// <summary>
    /// An upper and a lower tool group that have tool-related measurements together.
    /// </summary>
    public interface IToolGroupPair
    {
        IToolPistonGroup ToolPistonGroup { get; }

        IToolDieGroup ToolDieGroup { get; }
    }

    /// <summary>
    /// The data of the editor. Get* return the live instances including unsaved additions; Create*
    /// return a detached entity that Add adds; Add and Remove publish ItemAddedEvent and
    /// ItemDeletedEvent with the entity's interface.
    /// </summary>
    public interface IRepository
    {
        bool AutoDetectChangesEnabled { get; set; }

        ICollection<IMaterial> GetMaterials();

        ICollection<ISheet> GetSheets();

        ICollection<IMachine> GetMachines();

        ICollection<IToolPiston> GetToolPistons();

        ICollection<IToolDie> GetToolDies();

        ICollection<IToolPistonGroup> GetToolPistonGroups();

        ICollection<IToolDieGroup> GetToolDieGroups();

        ICollection<IDefaultToolPair> GetDefaultToolPairs();

        ICollection<IMachineBending> GetMachineBendings();

        ICollection<IToolGroupBending> GetToolGroupBendings();

        ICollection<IFormulary> GetMaterialFormularies();

        ICollection<IFormulary> GetMachineFormularies();

        ICollection<IFormulary> GetToolGroupCombinationFormularies();

        IAttributeDefinition GetAttributeDefinition(MelradexAttributeDefinitionType type);

        string GetNameForBitmaskValue(Enum value);

        IEnumerable<IToolGroupPair> GetToolGroupPairs(string materialName, double thickness, double precision, Coating coating, FoilType foilType, bool scratchFree, UnitSystemType unitSystem);

        IMaterial CreateMaterial(string name);

        ISheet CreateSheet(string name, double thickness);

        IMachine CreateMachine(string name);

        IToolPiston CreateToolPiston(string name);

        IToolDie CreateToolDie(string name);

        IToolPistonGroup CreateToolPistonGroup(string name);

        IToolDieGroup CreateToolDieGroup(string name);

        IFormulary CreateFormulary();

        IMachineBending CreateMachineBending(ISheet sheet, IMachine machine);

        IToolGroupBending CreateToolGroupBending(ISheet sheet, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup);

        IDefaultToolPair CreateDefaultToolPair(ISheet sheet, IToolPiston toolPiston, IToolDie toolDie);

        IMachineBendingShortening CreateMachineBendingShortening(IMachineBending parent, double inclusiveAngle, double radius, double shortening);

        IMachineBendingProductionRadius CreateMachineBendingProductionRadius(IMachineBending parent, double inclusiveAngle, double productionRadius);

        IMachineBendingZShortening CreateMachineBendingZShortening(IMachineBending parent, double offset, double zShortening);

        IToolGroupBendingMeasurements CreateToolGroupBendingMeasurements(IToolGroupBending parent, double inclusiveAngle, double productionRadius, double shortening);

        IAttributeDefinition CreateAttributeDefinition(string name, object value, Type ownerType);

        void Add(ISheetMetalData entity);

        void Remove(ISheetMetalData entity);

        void SaveChanges();

        bool HasChanges<T>(T entity) where T : class, ISheetMetalData;

        T LoadEntity<T>(T entity) where T : class, ISheetMetalData;

        /// <summary>
        /// Rebuilds the data from the last saved state; callers reload what they hold.
        /// </summary>
        void RecreateInMemory();
    }
}
