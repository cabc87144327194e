// Stands in for the plotting library's thumbnail plots (its chromatogram and spectrum plot views drawn
// into a picture): a plain renderer that draws the data points of the signal or spectrum as one line,
// scaled to the picture or to the time and signal ranges the plot styles give.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Plotting;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    internal enum ThumbnailType
    {
        Chromatogram,
        Spectrum
    }

    internal interface IThumbnailPlot<T>
    {
        /// <summary>The signal (chromatogram) or spectrum drawn.</summary>
        T DataItem { get; set; }

        Image CreateMetafile(int width, int height, IDictionary<string, object> styles = null);
    }

    internal static class ThumbnailPlotFactory
    {
        public static IThumbnailPlot<T> CreatePlot<T>(ThumbnailType type)
        {
            return new ThumbnailPlot<T>();
        }

        private class ThumbnailPlot<T> : IThumbnailPlot<T>
        {
            public T DataItem { get; set; }

            public Image CreateMetafile(int width, int height, IDictionary<string, object> styles = null)
            {
                object item = DataItem;
                IDataPointList points = item is ISignal ? ((ISignal)item).SignalReader : item as IDataPointList;
                if (points == null)
                    return null;
                List<DataPoint> data = points.ToList();
                Range timeRange = PlotViewSettingsHelper.GetTimeRange(styles);
                Range signalRange = PlotViewSettingsHelper.GetSignalRange(styles);
                if (!timeRange.IsEmpty)
                    data = data.Where(point => point.X >= timeRange.Minimum && point.X <= timeRange.Maximum).ToList();
                var bitmap = new Bitmap(width, height);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    if (data.Count > 1)
                    {
                        double xMin = timeRange.IsEmpty ? data.Min(point => point.X) : timeRange.Minimum;
                        double xMax = timeRange.IsEmpty ? data.Max(point => point.X) : timeRange.Maximum;
                        double yMin = signalRange.IsEmpty ? data.Min(point => point.Y) : signalRange.Minimum;
                        double yMax = signalRange.IsEmpty ? data.Max(point => point.Y) : signalRange.Maximum;
                        double xExtent = xMax > xMin ? xMax - xMin : 1d;
                        double yExtent = yMax > yMin ? yMax - yMin : 1d;
                        PointF[] line = data.Select(point => new PointF(
                            (float)((point.X - xMin) / xExtent * (width - 1)),
                            (float)((height - 1) - (Math.Max(yMin, Math.Min(yMax, point.Y)) - yMin) / yExtent * (height - 1)))).ToArray();
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.DrawLines(Pens.Blue, line);
                    }
                }
                return bitmap;
            }
        }
    }

    /// <summary>Reads the ranges a plot's styles give (see <see cref="ChromatogramPlotCache.StyleKey"/>).</summary>
    public static class PlotViewSettingsHelper
    {
        /// <summary>Whether the time or signal range of two plots' styles differ.</summary>
        public static bool IsDifferentTimeSignalRange(IDictionary<string, object> oldStyles, IDictionary<string, object> newStyles)
        {
            return IsDifferentTimeSignalRange(GetTimeRange(oldStyles), GetSignalRange(oldStyles), newStyles);
        }

        /// <summary>Whether the time or signal range a plot was drawn with differ from those of <paramref name="newStyles"/>.</summary>
        public static bool IsDifferentTimeSignalRange(Range timeRange, Range signalRange, IDictionary<string, object> newStyles)
        {
            return !timeRange.Equals(GetTimeRange(newStyles)) || !signalRange.Equals(GetSignalRange(newStyles));
        }

        public static Range GetTimeRange(IDictionary<string, object> styles)
        {
            return GetRange(styles, ChromatogramPlotCache.StyleKey.TimeRange);
        }

        public static Range GetSignalRange(IDictionary<string, object> styles)
        {
            return GetRange(styles, ChromatogramPlotCache.StyleKey.SignalRange);
        }

        private static Range GetRange(IDictionary<string, object> styles, string key)
        {
            object value;
            return styles != null && styles.TryGetValue(key, out value) && value is Range ? (Range)value : Range.Empty;
        }
    }
}
