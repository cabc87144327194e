using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands
{
    /// <summary>The commands and queries of a chart's style.</summary>
    public static class PlotStyleCommands
    {
        public const string CommandId_ChangePlotInterior = "PlotStyle_ChangePlotInterior";
        public const string QueryId_PlotInterior = "PlotStyle_PlotInterior";
        public const string StatusChanged_PlotInteriorChanged = "PlotStyle_PlotInteriorChanged";

        /// <summary>The command that changes a chart's interior (undone by setting the old one back).</summary>
        public static IChangeCommand CreateChangePlotInteriorCommand(PlotInterior oldInterior, PlotInterior newInterior)
        {
            return new ChangeCommand<PlotInterior>(CommandId_ChangePlotInterior, CommandId_ChangePlotInterior,
                CommandId_ChangePlotInterior, CommandId_ChangePlotInterior, newInterior, oldInterior);
        }
    }
}
