using System;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model
{
    /// <summary>How an area of a chart is filled.</summary>
    public abstract class BrushStyle : ICloneable
    {
        /// <summary>A brush that fills like this style.</summary>
        public abstract Brush CreateBrush();

        public abstract object Clone();
    }

    /// <summary>A fill of one colour.</summary>
    public class SolidBrushStyle : BrushStyle
    {
        public SolidBrushStyle(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }

        public override Brush CreateBrush()
        {
            return new SolidBrush(Color);
        }

        public override object Clone()
        {
            return new SolidBrushStyle(Color);
        }
    }

    /// <summary>The border drawn around a chart's plot area.</summary>
    public enum PlotBorderStyle
    {
        None = 0,
        Single = 1,
    }

    /// <summary>The interior of a chart: the fill of its plot area and of the whole chart, and the plot area's border.</summary>
    public class PlotInterior : ICloneable
    {
        public PlotInterior(BrushStyle plotArea, BrushStyle chartInterior, PlotBorderStyle border)
        {
            PlotArea = plotArea;
            ChartInterior = chartInterior;
            Border = border;
        }

        public BrushStyle PlotArea { get; private set; }

        public BrushStyle ChartInterior { get; private set; }

        public PlotBorderStyle Border { get; private set; }

        public object Clone()
        {
            return new PlotInterior(PlotArea == null ? null : (BrushStyle)PlotArea.Clone(),
                ChartInterior == null ? null : (BrushStyle)ChartInterior.Clone(), Border);
        }
    }
}
