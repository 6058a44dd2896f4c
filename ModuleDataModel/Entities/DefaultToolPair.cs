/*
 * Holds the upper tool (piston) and lower tool (die) chosen for one sheet, plus a machine that
 * starts as null and is set only through its property. Every setter goes through SetProperty, so a
 * real change raises PropertyChanged, and raises a second event for Error when the error text
 * changes.
 */
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// The preferred upper and lower tool for a sheet.
    /// </summary>
    [DataContract]
    public class DefaultToolPair : Entity<IDefaultToolPair>, IDefaultToolPair
    {
        /// <summary>
        /// All four references are saved fields, so they take part in the state that is compared to
        /// find unsaved changes.
        /// </summary>
        [DataMember]
        private IMachine machine;

        [DataMember]
        private ISheet sheet;

        [DataMember]
        private IToolPiston toolPiston;

        [DataMember]
        private IToolDie toolDie;

        public DefaultToolPair(ISheet sheet, IToolPiston toolPiston, IToolDie toolDie)
        {
            this.sheet = sheet;
            this.toolPiston = toolPiston;
            this.toolDie = toolDie;
        }

        public IMachine Machine
        {
            get { return machine; }
            set { SetProperty(ref machine, value, nameof(Machine)); }
        }

        public ISheet Sheet
        {
            get { return sheet; }
            set { SetProperty(ref sheet, value, nameof(Sheet)); }
        }

        public IToolPiston ToolPiston
        {
            get { return toolPiston; }
            set { SetProperty(ref toolPiston, value, nameof(ToolPiston)); }
        }

        public IToolDie ToolDie
        {
            get { return toolDie; }
            set { SetProperty(ref toolDie, value, nameof(ToolDie)); }
        }

        /// <summary>
        /// The copy keeps the same machine, sheet and tool references but gets a new key, so it
        /// counts as a separate entity.
        /// </summary>
        public IDefaultToolPair Copy()
        {
            return CloneEntity<DefaultToolPair>();
        }
    }
}
