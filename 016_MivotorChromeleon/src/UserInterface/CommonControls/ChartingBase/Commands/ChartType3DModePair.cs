using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands
{
    /// <summary>
    /// A kind of chart and whether it is drawn in three dimensions.
    /// </summary>
    public class ChartType3DModePair
    {
        public ChartType3DModePair(ChartType chartType, bool is3D)
        {
            ChartType = chartType;
            Is3D = is3D;
        }

        public ChartType ChartType { get; private set; }

        public bool Is3D { get; private set; }
    }
}
