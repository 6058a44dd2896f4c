/*
 * Material is a named entity with a default flag and a list of CAD names. Copy and the
 * CadMaterialNames setter both build a new List, so no caller's collection is ever shared with the
 * material.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    [DataContract]
    public class Material : NamedEntity<IMaterial>, IMaterial
    {
        [DataMember]
        private bool isDefaultMaterial;

        [DataMember]
        private List<string> cadMaterialNames = new List<string>();

        public Material(string name)
            : base(name)
        {
        }

        public bool IsDefaultMaterial
        {
            get { return isDefaultMaterial; }
            set { SetProperty(ref isDefaultMaterial, value, nameof(IsDefaultMaterial)); }
        }

        /// <summary>
        /// The names the material has in the CAD; a set written by the editor is kept as a list.
        /// </summary>
        public ICollection<string> CadMaterialNames
        {
            get { return cadMaterialNames; }
            // A null value becomes an empty list. Any other collection, such as a HashSet, is
            // copied, so later changes to it do not reach the material.
            set { SetProperty(ref cadMaterialNames, new List<string>(value ?? new string[0]), nameof(CadMaterialNames)); }
        }

        public IMaterial Copy()
        {
            var copy = CloneEntity<Material>();
            copy.cadMaterialNames = new List<string>(cadMaterialNames);
            return copy;
        }
    }
}
