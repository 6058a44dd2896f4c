/*
 * A Machine owns one ToolList, created with it and named from the machine's name. Owned exposes
 * that list, so Repository.Remove takes it along, and Repository.Add adds it right after the
 * machine. Copy gives the clone a fresh list instead of sharing one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// A machine with its own tool list, which is added and removed with it.
    /// </summary>
    [DataContract]
    public class Machine : NamedEntity<IMachine>, IMachine
    {
        [DataMember]
        private bool isDefaultMachine;

        [DataMember]
        private MachineBendType machineBendType = MachineBendType.DownBending;

        [DataMember]
        private ToolList toolList;

        public Machine(string name)
            : base(name)
        {
            toolList = new ToolList(ToolListName(name));
        }

        public bool IsDefaultMachine
        {
            get { return isDefaultMachine; }
            set { SetProperty(ref isDefaultMachine, value, nameof(IsDefaultMachine)); }
        }

        public MachineBendType MachineBendType
        {
            get { return machineBendType; }
        }

        public IToolList ToolList
        {
            get { return toolList; }
        }

        internal override IEnumerable<Entity> Owned
        {
            // The null check lets a machine without a list yield nothing for Remove to cascade to.
            get { return toolList == null ? Enumerable.Empty<Entity>() : new Entity[] { toolList }; }
        }

        /// <summary>
        /// The copy gets its own, empty tool list.
        /// </summary>
        public IMachine Copy()
        {
            var copy = CloneEntity<Machine>();
            // Context is copied so the new list's ToolPistons and ToolDies queries can read the
            // repository. The list itself joins the repository only when the copy is passed to
            // Repository.Add, which adds a machine's tool list after the machine.
            copy.toolList = new ToolList(ToolListName(Name)) { Context = Context };
            return copy;
        }

        private static string ToolListName(string machineName)
        {
            return "Werkzeugliste von " + machineName;
        }
    }
}
