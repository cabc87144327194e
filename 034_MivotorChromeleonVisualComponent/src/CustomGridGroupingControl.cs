// Written from its callers in 034 (the grid of SequenceLayoutCtrl's sample layout).
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>The grouping grid of the eWorkflow's sample layout.</summary>
    internal class CustomGridGroupingControl : GridGroupingControl
    {
    }
}
