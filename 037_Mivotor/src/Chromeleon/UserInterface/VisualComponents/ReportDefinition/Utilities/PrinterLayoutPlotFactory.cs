using System;
using System.Collections.Generic;
using System.Drawing;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Makes the plots that report sheets show (by their plot type, <see cref="PlotTypes"/>). The plots of the
    /// data presentation (chromatogram, calibration, spectra, ...) are not in this build: every type is made as
    /// the sheet's placeholder plot, which draws that its type is not supported.
    /// </summary>
    public static class PrinterLayoutPlotFactory
    {
        /// <summary>The plot types of version 6 report objects, as the plot types they are now.</summary>
        private static readonly Dictionary<string, string> s_LegacyPlotTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ChromPlot", PlotTypes.ChromatogramPlot },
            { "Chromatogram", PlotTypes.ChromatogramPlot },
            { "CalPlot", PlotTypes.CalibrationPlot },
            { "CalibrationPlot", PlotTypes.CalibrationPlot },
            { "SpectraPlot", PlotTypes.SpectraPlot },
            { "MSPlot", PlotTypes.MsSpectraPlot },
            { "MsSpectraPlot", PlotTypes.MsSpectraPlot },
            { "IsoPlot", PlotTypes.IsoPlot },
        };

        public static IPrinterLayoutPresentationPlot CreatePlot(string plotType)
        {
            if (string.IsNullOrEmpty(plotType))
            {
                throw new ArgumentNullException("plotType");
            }
            return new PrinterLayoutNotSupportedPlot(plotType);
        }

        /// <summary>The plot type a version 6 report object type names; an unknown name stays as it is.</summary>
        public static string ConvertFromLegacyPlotType(string legacyPlotType)
        {
            string plotType;
            return legacyPlotType != null && s_LegacyPlotTypes.TryGetValue(legacyPlotType, out plotType) ? plotType : legacyPlotType;
        }

        /// <summary>The image (32 x 32) of a plot type in the insert dialogs; null for a type that has none.</summary>
        public static Image GetImage(string plotType)
        {
            switch (plotType)
            {
                case PlotTypes.ChromatogramPlot:
                    return Resources.ChromatogramPlot_32x32;
                case PlotTypes.CalibrationPlot:
                    return Resources.CalibrationPlot_32x32;
                case PlotTypes.SpectraPlot:
                    return Resources.SpectraPlot_32x32;
                default:
                    return null;
            }
        }

        /// <summary>The name of a plot type shown to the user.</summary>
        public static string GetLocalizedName(string plotType)
        {
            return plotType ?? string.Empty;
        }
    }
}
