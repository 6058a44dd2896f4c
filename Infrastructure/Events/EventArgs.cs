/*
 * Holds the payloads of the editor's add, show, delete, close, report and debug events. The add
 * and show payloads name the requested entity by its interface type, which each subclass
 * constructor fixes. The subclasses also carry the entity a new item is preset from, or the
 * formulary assignment to list. All properties are read-only and set only in constructors. Where a
 * class has several constructors, each sets just its own reference and leaves the others null, so
 * a subscriber tells the cases apart by which one is filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events
{
    /// <summary>
    /// Asks for a new item; ItemType is the entity interface. The subclasses carry presets.
    /// </summary>
    public class AddItemEventArgs : EventArgs
    {
        public AddItemEventArgs(Type itemType)
        {
            ItemType = itemType;
        }

        public Type ItemType { get; }
    }

    public class AddFormularyEventArgs : AddItemEventArgs
    {
        public AddFormularyEventArgs(FormularyAssignment assignment)
            : base(typeof(IFormulary))
        {
            Assignment = assignment;
        }

        /// <summary>
        /// Chains through the assignment constructor, so Assignment becomes Machine and ItemType
        /// becomes IFormulary.
        /// </summary>
        public AddFormularyEventArgs(IMachine machine)
            : this(FormularyAssignment.Machine)
        {
            Machine = machine;
        }

        /// <summary>
        /// Both group constructors mark the formulary as a tool group combination but hold only the
        /// given group; the other group stays null.
        /// </summary>
        public AddFormularyEventArgs(IToolPistonGroup toolPistonGroup)
            : this(FormularyAssignment.ToolGroupCombination)
        {
            ToolPistonGroup = toolPistonGroup;
        }

        public AddFormularyEventArgs(IToolDieGroup toolDieGroup)
            : this(FormularyAssignment.ToolGroupCombination)
        {
            ToolDieGroup = toolDieGroup;
        }

        public FormularyAssignment Assignment { get; }

        public IMaterial Material { get; }

        public IMachine Machine { get; }

        public IToolPistonGroup ToolPistonGroup { get; }

        public IToolDieGroup ToolDieGroup { get; }
    }

    public class AddMachineBendingEventArgs : AddItemEventArgs
    {
        /// <summary>
        /// Asks for a machine bending from a sheet, and Machine stays null. In the other
        /// constructor Sheet stays null instead.
        /// </summary>
        public AddMachineBendingEventArgs(ISheet sheet)
            : base(typeof(IMachineBending))
        {
            Sheet = sheet;
        }

        public AddMachineBendingEventArgs(IMachine machine)
            : base(typeof(IMachineBending))
        {
            Machine = machine;
        }

        public ISheet Sheet { get; }

        public IMachine Machine { get; }
    }

    public class AddSheetEventArgs : AddItemEventArgs
    {
        public AddSheetEventArgs(IMaterial material)
            : base(typeof(ISheet))
        {
            Material = material;
        }

        public IMaterial Material { get; }
    }

    public class AddToolPistonEventArgs : AddItemEventArgs
    {
        /// <summary>
        /// A new upper tool is preset with its group and the tool list of a machine. Both are
        /// stored as given, including null.
        /// </summary>
        public AddToolPistonEventArgs(IToolPistonGroup toolPistonGroup, IToolList toolList)
            : base(typeof(IToolPiston))
        {
            ToolPistonGroup = toolPistonGroup;
            ToolList = toolList;
        }

        public IToolPistonGroup ToolPistonGroup { get; }

        public IToolList ToolList { get; }
    }

    public class AddToolDieEventArgs : AddItemEventArgs
    {
        public AddToolDieEventArgs(IToolDieGroup toolDieGroup, IToolList toolList)
            : base(typeof(IToolDie))
        {
            ToolDieGroup = toolDieGroup;
            ToolList = toolList;
        }

        public IToolDieGroup ToolDieGroup { get; }

        public IToolList ToolList { get; }
    }

    public class AddToolGroupBendingEventArgs : AddItemEventArgs
    {
        /// <summary>
        /// Each of the three constructors fills one preset: the sheet, the upper tool group or the
        /// lower tool group.
        /// </summary>
        public AddToolGroupBendingEventArgs(ISheet sheet)
            : base(typeof(IToolGroupBending))
        {
            Sheet = sheet;
        }

        public AddToolGroupBendingEventArgs(IToolPistonGroup toolPistonGroup)
            : base(typeof(IToolGroupBending))
        {
            ToolPistonGroup = toolPistonGroup;
        }

        public AddToolGroupBendingEventArgs(IToolDieGroup toolDieGroup)
            : base(typeof(IToolGroupBending))
        {
            ToolDieGroup = toolDieGroup;
        }

        public ISheet Sheet { get; }

        public IToolPistonGroup ToolPistonGroup { get; }

        public IToolDieGroup ToolDieGroup { get; }
    }

    public class AddDefaultToolPairEventArgs : AddItemEventArgs
    {
        /// <summary>
        /// Presets from an upper tool here or from a lower tool below; only that tool is filled.
        /// </summary>
        public AddDefaultToolPairEventArgs(IToolPiston toolPiston)
            : base(typeof(IDefaultToolPair))
        {
            ToolPiston = toolPiston;
        }

        public AddDefaultToolPairEventArgs(IToolDie toolDie)
            : base(typeof(IDefaultToolPair))
        {
            ToolDie = toolDie;
        }

        public IMachine Machine { get; }

        public ISheet Sheet { get; }

        public IToolPiston ToolPiston { get; }

        public IToolDie ToolDie { get; }
    }

    /// <summary>
    /// Asks for a list; ItemsType is the entity interface.
    /// </summary>
    public class ShowItemsEventArgs : EventArgs
    {
        public ShowItemsEventArgs(Type itemsType)
        {
            ItemsType = itemsType;
        }

        public Type ItemsType { get; }
    }

    public class ShowFormulariesEventArgs : ShowItemsEventArgs
    {
        /// <summary>
        /// Asks for the formulary list filtered to one assignment kind; ItemsType is always
        /// IFormulary.
        /// </summary>
        public ShowFormulariesEventArgs(FormularyAssignment assignment)
            : base(typeof(IFormulary))
        {
            Assignment = assignment;
        }

        public FormularyAssignment Assignment { get; }
    }

    public class DeleteItemsEventArgs<T> : EventArgs
    {
        /// <summary>
        /// A single item is wrapped in a new one-element list, so subscribers always receive a
        /// collection.
        /// </summary>
        public DeleteItemsEventArgs(T item)
            : this(new List<T> { item })
        {
        }

        public DeleteItemsEventArgs(ICollection<T> items)
        {
            // The collection is kept by reference, not copied, so subscribers see any later
            // changes made to it.
            Items = items;
        }

        public ICollection<T> Items { get; }
    }

    public class CloseContentEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Inherits Cancel, which starts false, so a subscriber asked by a Request can refuse by
        /// setting it.
        /// </summary>
        public CloseContentEventArgs(CloseContentRequest request)
        {
            Request = request;
        }

        public CloseContentRequest Request { get; }
    }

    public class ReportEventArgs : EventArgs
    {
        /// <summary>
        /// Type chooses between a plain report and an import report. The report lines are stored as
        /// given.
        /// </summary>
        public ReportEventArgs(ReportType type, string title, ICollection<string> report)
        {
            Type = type;
            Title = title;
            Report = report;
        }

        public ReportType Type { get; }

        public string Title { get; }

        public ICollection<string> Report { get; }
    }

    /// <summary>
    /// The debug views that DebugShowContentEvent can ask to show.
    /// </summary>
    public enum DebugShowContent
    {
        ReportViewer,
        PersistenceTest
    }

    public class DebugShowContentEventArgs : EventArgs
    {
        public DebugShowContentEventArgs(DebugShowContent showContent)
        {
            ShowContent = showContent;
        }

        public DebugShowContent ShowContent { get; }
    }
}
