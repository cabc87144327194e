namespace Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model
{
    /// <summary>
    /// The kinds of chart a report's data can be plotted as.
    /// </summary>
    public enum ChartType
    {
        Scatter,
        ScatterXY,
        Line,
        LineWithPoints,
        Spline,
        SplineWithPoints,
        ClusteredColumn,
        StackedColumn,
        StackedColumn100,
    }
}
