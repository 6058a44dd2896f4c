using System;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// An attribute of an owner type. The values are kept in the owner (a sheet) under the
    /// definition's id; a missing value reads as the default value. The built-in definitions are
    /// made by the repository and are not saved.
    /// </summary>
    [DataContract]
    public class AttributeDefinition : Entity<IAttributeDefinition>, IAttributeDefinition
    {
        private readonly bool isMelradexAttributeDefinition;

        [DataMember]
        private string id;

        [DataMember]
        private string name;

        [DataMember]
        private object defaultValue;

        [DataMember]
        private string ownerTypeName;

        /// <param name="id">The key of the values in the owner; null takes the entity's key.</param>
        public AttributeDefinition(string id, string name, object defaultValue, Type ownerType, bool isMelradexAttributeDefinition)
        {
            this.id = id ?? Key.ToString();
            this.name = name ?? string.Empty;
            this.defaultValue = defaultValue;
            ownerTypeName = ownerType.FullName;
            this.isMelradexAttributeDefinition = isMelradexAttributeDefinition;
        }

        public string Name
        {
            get { return name; }
        }

        public bool IsMelradexAttributeDefinition
        {
            get { return isMelradexAttributeDefinition; }
        }

        internal string OwnerTypeName
        {
            get { return ownerTypeName; }
        }

        protected override string[] CheckedProperties
        {
            get { return new[] { nameof(Name) }; }
        }

        public object GetValue(IHasAttributes owner)
        {
            var sheet = owner as Sheet;
            object value;
            return sheet != null && sheet.AttributeValues.TryGetValue(id, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Null resets the owner's value to the default; a value of another type than the default
        /// is refused.
        /// </summary>
        public bool TrySetValue(object value, IHasAttributes owner)
        {
            var sheet = owner as Sheet;
            if (sheet == null || (value != null && defaultValue != null && value.GetType() != defaultValue.GetType()))
            {
                return false;
            }

            if (value == null)
            {
                sheet.AttributeValues.Remove(id);
            }
            else
            {
                sheet.AttributeValues[id] = value;
            }

            return true;
        }

        public bool IsDefaultValue(object value)
        {
            return value == null || Equals(value, defaultValue);
        }

        protected override string Check(string propertyName)
        {
            return propertyName == nameof(Name) && string.IsNullOrWhiteSpace(name) ? "Der Name darf nicht leer sein." : string.Empty;
        }
    }
}
