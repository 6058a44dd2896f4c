/*
 * Upper and lower tools share Tool, which keeps the tool lists a tool belongs to; each tool also
 * points at its group. Groups and tool lists store no members. ToolPistonGroup, ToolDieGroup and
 * ToolList compute their tools on every enumeration by scanning the repository's entities for
 * tools that reference them. So a tool appears in a group or list only after it has been added to
 * the repository, and membership is changed on the tool, not on the group or list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// An upper or lower tool. Its tool lists are kept here; IToolList reads its tools from them.
    /// </summary>
    [DataContract]
    public abstract class Tool<TInterface> : NamedEntity<TInterface>, ITool where TInterface : class
    {
        [DataMember]
        private List<IToolList> toolLists = new List<IToolList>();

        protected Tool(string name)
            : base(name)
        {
        }

        public ICollection<IToolList> ToolLists
        {
            get { return toolLists; }
        }

        protected T CloneTool<T>() where T : Tool<TInterface>
        {
            // The variable is typed as the base class because a private field cannot be reached
            // through a value of type parameter T. This lets the clone's toolLists be assigned
            // here.
            Tool<TInterface> copy = CloneEntity<T>();
            // The copy gets a new list holding the same IToolList references. It belongs to the
            // same tool lists, but adding or removing a list on one tool does not affect the
            // other.
            copy.toolLists = new List<IToolList>(toolLists);
            return (T)copy;
        }
    }

    [DataContract]
    public class ToolPiston : Tool<IToolPiston>, IToolPiston
    {
        [DataMember]
        private IToolPistonGroup toolPistonGroup;

        public ToolPiston(string name)
            : base(name)
        {
        }

        public IToolPistonGroup ToolPistonGroup
        {
            get { return toolPistonGroup; }
            set { SetProperty(ref toolPistonGroup, value, nameof(ToolPistonGroup)); }
        }

        public IToolPiston Copy()
        {
            return CloneTool<ToolPiston>();
        }
    }

    [DataContract]
    public class ToolDie : Tool<IToolDie>, IToolDie
    {
        [DataMember]
        private IToolDieGroup toolDieGroup;

        public ToolDie(string name)
            : base(name)
        {
        }

        public IToolDieGroup ToolDieGroup
        {
            get { return toolDieGroup; }
            set { SetProperty(ref toolDieGroup, value, nameof(ToolDieGroup)); }
        }

        public IToolDie Copy()
        {
            return CloneTool<ToolDie>();
        }
    }

    /// <summary>
    /// Its upper tools are the tools of the repository whose group it is.
    /// </summary>
    [DataContract]
    public class ToolPistonGroup : NamedEntity<IToolPistonGroup>, IToolPistonGroup
    {
        public ToolPistonGroup(string name)
            : base(name)
        {
        }

        public IEnumerable<IToolPiston> ToolPistons
        {
            // This is a lazy LINQ query: the filter runs each time the result is enumerated, so it
            // reflects the current entities. Without a Context the sequence is empty.
            get { return Context == null ? Enumerable.Empty<IToolPiston>() : Context.Entities.OfType<IToolPiston>().Where(tool => tool.ToolPistonGroup == this); }
        }

        public IToolPistonGroup Copy()
        {
            return CloneEntity<ToolPistonGroup>();
        }
    }

    /// <summary>
    /// Its lower tools are the tools of the repository whose group it is.
    /// </summary>
    [DataContract]
    public class ToolDieGroup : NamedEntity<IToolDieGroup>, IToolDieGroup
    {
        public ToolDieGroup(string name)
            : base(name)
        {
        }

        public IEnumerable<IToolDie> ToolDies
        {
            get { return Context == null ? Enumerable.Empty<IToolDie>() : Context.Entities.OfType<IToolDie>().Where(tool => tool.ToolDieGroup == this); }
        }

        public IToolDieGroup Copy()
        {
            return CloneEntity<ToolDieGroup>();
        }
    }

    /// <summary>
    /// The tool list of one machine; its tools are the tools of the repository that list it.
    /// </summary>
    [DataContract]
    public class ToolList : NamedEntity<IToolList>, IToolList
    {
        public ToolList(string name)
            : base(name)
        {
        }

        public IEnumerable<IToolPiston> ToolPistons
        {
            // A tool belongs here when its ToolLists collection contains this list. After
            // Repository.RecreateInMemory, both sides are new instances read from one file with
            // object references kept.
            get { return Context == null ? Enumerable.Empty<IToolPiston>() : Context.Entities.OfType<IToolPiston>().Where(tool => tool.ToolLists.Contains(this)); }
        }

        public IEnumerable<IToolDie> ToolDies
        {
            get { return Context == null ? Enumerable.Empty<IToolDie>() : Context.Entities.OfType<IToolDie>().Where(tool => tool.ToolLists.Contains(this)); }
        }
    }
}
