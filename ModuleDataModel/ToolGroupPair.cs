using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel
{
    /// <summary>
    /// An upper and a lower tool group that have tool-related measurements together.
    /// </summary>
    public class ToolGroupPair : IToolGroupPair
    {
        public ToolGroupPair(IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup)
        {
            ToolPistonGroup = toolPistonGroup;
            ToolDieGroup = toolDieGroup;
        }

        public IToolPistonGroup ToolPistonGroup { get; }

        public IToolDieGroup ToolDieGroup { get; }
    }
}
