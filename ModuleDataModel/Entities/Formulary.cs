/*
 * Stores four formula texts and ties them to a material alone, a material on a machine, or a
 * material with a piston and die tool group pair. The three public TryAssignTo methods differ only
 * in the assignment value and the references they pass to TryAssign, which validates those
 * references and then sets all five fields through SetProperty. The formula texts are checked in
 * Check, which IDataErrorInfo calls for each property. Each non-empty text is parsed by the
 * evaluator that all instances share.
 */
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// The formulas of a material, or of a material on a machine or with a tool group pair. The
    /// references are set only through TryAssignTo*; the formulas are never null and an empty
    /// formula is no error.
    /// </summary>
    [DataContract]
    public class Formulary : Entity<IFormulary>, IFormulary
    {
        /// <summary>
        /// Here the evaluator is only used to parse formulas, never to evaluate them.
        /// </summary>
        private static readonly IFormularyEvalulator evaluator = new FormularyEvalulator();

        /// <summary>
        /// The assignment, the material, the machine and the two groups have no setters, so they
        /// change only together through TryAssign.
        /// </summary>
        [DataMember]
        private FormularyAssignment assignment;

        [DataMember]
        private IMaterial material;

        [DataMember]
        private IMachine machine;

        [DataMember]
        private IToolPistonGroup toolPistonGroup;

        [DataMember]
        private IToolDieGroup toolDieGroup;

        /// <summary>
        /// The setters turn null into an empty string, so CheckFormula can read Length without a
        /// null check.
        /// </summary>
        [DataMember]
        private string shortening = string.Empty;

        [DataMember]
        private string zShortening = string.Empty;

        [DataMember]
        private string kFactor = string.Empty;

        [DataMember]
        private string productionRadius = string.Empty;

        public FormularyAssignment Assignment
        {
            get { return assignment; }
        }

        public IMaterial Material
        {
            get { return material; }
        }

        public IMachine Machine
        {
            get { return machine; }
        }

        public IToolPistonGroup ToolPistonGroup
        {
            get { return toolPistonGroup; }
        }

        public IToolDieGroup ToolDieGroup
        {
            get { return toolDieGroup; }
        }

        public string Shortening
        {
            get { return shortening; }
            set { SetProperty(ref shortening, value ?? string.Empty, nameof(Shortening)); }
        }

        public string ZShortening
        {
            get { return zShortening; }
            set { SetProperty(ref zShortening, value ?? string.Empty, nameof(ZShortening)); }
        }

        public string KFactor
        {
            get { return kFactor; }
            set { SetProperty(ref kFactor, value ?? string.Empty, nameof(KFactor)); }
        }

        public string ProductionRadius
        {
            get { return productionRadius; }
            set { SetProperty(ref productionRadius, value ?? string.Empty, nameof(ProductionRadius)); }
        }

        /// <summary>
        /// Material is listed first, so in Error a missing-material message comes before any
        /// formula parse errors.
        /// </summary>
        protected override string[] CheckedProperties
        {
            get { return new[] { nameof(Material), nameof(Shortening), nameof(ZShortening), nameof(KFactor), nameof(ProductionRadius) }; }
        }

        /// <summary>
        /// The formulas hold system units, so the unit system takes no part in the assignment.
        /// </summary>
        public bool TryAssignToMaterial(IMaterial material, UnitSystemType unitSystem, out string message)
        {
            // unitSystem is ignored. No machine and no groups are passed, so any machine or group
            // reference set earlier is cleared.
            return TryAssign(FormularyAssignment.Material, material, null, null, null, out message);
        }

        public bool TryAssignToMachine(IMaterial material, IMachine machine, UnitSystemType unitSystem, out string message)
        {
            // Both groups are passed as null, so switching from a tool group assignment clears
            // them.
            return TryAssign(FormularyAssignment.Machine, material, machine, null, null, out message);
        }

        public bool TryAssignToToolGroupCombination(IMaterial material, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup, UnitSystemType unitSystem, out string message)
        {
            return TryAssign(FormularyAssignment.ToolGroupCombination, material, null, toolPistonGroup, toolDieGroup, out message);
        }

        /// <summary>
        /// The clone keeps the assignment, the references and the formula texts; only the key and
        /// the subscribers are new.
        /// </summary>
        public IFormulary Copy()
        {
            return CloneEntity<Formulary>();
        }

        protected override string Check(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Material):
                    return material == null ? "Der Werkstoff muss festgelegt werden." : string.Empty;
                case nameof(Shortening):
                    return CheckFormula(shortening);
                case nameof(ZShortening):
                    return CheckFormula(zShortening);
                case nameof(KFactor):
                    return CheckFormula(kFactor);
                case nameof(ProductionRadius):
                    return CheckFormula(productionRadius);
                default:
                    return string.Empty;
            }
        }

        private static string CheckFormula(string formula)
        {
            string message;
            // Empty text skips the evaluator. When a parse fails, the evaluator's message becomes
            // the property's error; a successful parse gives an empty string whatever message
            // holds.
            return formula.Length == 0 || evaluator.TryParse(formula, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Sets the assignment and all four references (unused ones to null) when the references
        /// the assignment needs are given; otherwise nothing changes and message tells why.
        /// </summary>
        private bool TryAssign(FormularyAssignment newAssignment, IMaterial newMaterial, IMachine newMachine, IToolPistonGroup newToolPistonGroup, IToolDieGroup newToolDieGroup, out string message)
        {
            // The checks run in order, so only the first problem is reported. For example, a
            // Machine assignment with both the material and the machine null yields only the
            // material message.
            if (newMaterial == null)
            {
                message = "Der Formelsatz kann ohne Werkstoff nicht zugeordnet werden.";
            }
            else if (newAssignment == FormularyAssignment.Machine && newMachine == null)
            {
                message = "Der Formelsatz kann ohne Maschine nicht zugeordnet werden.";
            }
            else if (newAssignment == FormularyAssignment.ToolGroupCombination && (newToolPistonGroup == null || newToolDieGroup == null))
            {
                message = "Der Formelsatz kann ohne Ober- und Unterwerkzeuggruppe nicht zugeordnet werden.";
            }
            else
            {
                message = string.Empty;
                // The fields are set one at a time. A listener to an early PropertyChanged can
                // therefore still see the later fields holding their old values.
                SetProperty(ref assignment, newAssignment, nameof(Assignment));
                SetProperty(ref material, newMaterial, nameof(Material));
                SetProperty(ref machine, newMachine, nameof(Machine));
                SetProperty(ref toolPistonGroup, newToolPistonGroup, nameof(ToolPistonGroup));
                SetProperty(ref toolDieGroup, newToolDieGroup, nameof(ToolDieGroup));
            }

            // Success is read from the message, which only the last branch leaves empty.
            return message.Length == 0;
        }
    }
}
