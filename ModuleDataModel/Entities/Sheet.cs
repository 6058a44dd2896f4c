/*
 * Sheet holds thickness, material, unit system and a dictionary of attribute values keyed by
 * string. Validation covers Name, Thickness and Material: Check returns an empty string when a
 * value is valid and a German message otherwise, and it passes Name on to the base class.
 * Attribute definitions come from the repository set as Context, so a sheet without Context has
 * none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// A sheet of a material and thickness. Its attribute values are kept here by definition, so
    /// they are saved with the sheet; a missing value means the definition's default.
    /// </summary>
    [DataContract]
    public class Sheet : NamedEntity<ISheet>, ISheet
    {
        [DataMember]
        private double thickness;

        [DataMember]
        private IMaterial material;

        [DataMember]
        private UnitSystemType allowedUnitSystem;

        /// <summary>
        /// Copy builds a new dictionary, so keys added later are not shared, but the value objects
        /// themselves are the same references.
        /// </summary>
        [DataMember]
        private Dictionary<string, object> attributeValues = new Dictionary<string, object>();

        public Sheet(string name, double thickness)
            : base(name)
        {
            this.thickness = thickness;
        }

        /// <summary>
        /// In system length units (millimetre).
        /// </summary>
        public double Thickness
        {
            get { return thickness; }
            set { SetProperty(ref thickness, value, nameof(Thickness)); }
        }

        public IMaterial Material
        {
            get { return material; }
            set { SetProperty(ref material, value, nameof(Material)); }
        }

        public UnitSystemType AllowedUnitSystem
        {
            get { return allowedUnitSystem; }
            set { SetProperty(ref allowedUnitSystem, value, nameof(AllowedUnitSystem)); }
        }

        /// <summary>
        /// Internal, so only this assembly reads or writes the values.
        /// </summary>
        internal IDictionary<string, object> AttributeValues
        {
            get { return attributeValues; }
        }

        protected override string[] CheckedProperties
        {
            get { return new[] { nameof(Name), nameof(Thickness), nameof(Material) }; }
        }

        /// <summary>
        /// The built-in definitions and those created for this owner type.
        /// </summary>
        public ICollection<IAttributeDefinition> GetAllAttributeDefinitions()
        {
            // Returns the repository's three built-in definitions, followed by created ones whose
            // owner type name equals the full name of this object's runtime type.
            return Context == null ? new List<IAttributeDefinition>() : Context.GetAttributeDefinitions(GetType()).ToList();
        }

        public ISheet Copy()
        {
            var copy = CloneEntity<Sheet>();
            copy.attributeValues = new Dictionary<string, object>(attributeValues);
            return copy;
        }

        protected override string Check(string propertyName)
        {
            if (propertyName == nameof(Thickness))
            {
                // Zero, negative values and NaN all fail. For example, 0.0 gives the message and
                // 0.5 gives an empty string.
                return thickness > 0 ? string.Empty : "Die Blechdicke muss größer als 0 sein.";
            }

            if (propertyName == nameof(Material))
            {
                return material != null ? string.Empty : "Der Werkstoff muss festgelegt werden.";
            }

            // Name and any other property go to the base check.
            return base.Check(propertyName);
        }
    }
}
