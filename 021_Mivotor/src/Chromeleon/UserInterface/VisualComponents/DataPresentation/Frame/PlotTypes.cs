/*
 * Names fourteen plot kinds as readable strings that contain spaces, unlike the CamelCase
 * identifiers in CM6PlotTypes, and returns all of them as one list. Chromatogram and calibration
 * come first, followed by the four spectra plots, the iso plot, the trending and view kinds, and
 * finally the frame plot.
 */
#region using

using System.Collections.Generic;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class PlotTypes
    {
        // Constants

        // 'Chromatogram' page can not be a custom page
        public const string ChromatogramPlot = "Chromatogram";
        public const string CalibrationPlot = "Calibration Plot";
        public const string InjectionsResultCharting = "Data Trending (Injections)";
        public const string PeaksResultCharting = "Data Trending (Peaks)";
        public const string SpectraPlot = "Spectra Plot";
        public const string FlSpectraPlot = "Fluorescence Spectra Plot";
        public const string AmpSpectraPlot = "Amperometry Spectra Plot";
        public const string MsSpectraPlot = "Mass Spectra Plot";
        public const string IsoPlot = "Iso Plot";
        public const string InjectionRackView = "Injection Rack View";
        public const string ComponentTracesPlot = "Component Traces Plot";
        public const string FractionTrayView = "Fraction Tray View";
        public const string PeptideResultCharting = "Data Trending (Peptides)";
        public const string FramePlot = "Non-Targeted MS Frame Plot";

        #region Public methods
        /// <summary>
        /// Builds a new list on each call, containing every one of the fourteen constants exactly
        /// once. The order differs from the declaration order; for example, SpectraPlot is declared
        /// fifth but listed third, ahead of the two trending entries.
        /// </summary>
        public static IList<string> GetAllTypes()
        {
            IList<string> allTypes = new List<string>();
            allTypes.Add(ChromatogramPlot);
            allTypes.Add(CalibrationPlot);
            allTypes.Add(SpectraPlot);
            allTypes.Add(FlSpectraPlot);
            allTypes.Add(AmpSpectraPlot);
            allTypes.Add(MsSpectraPlot);
            allTypes.Add(IsoPlot);
            allTypes.Add(InjectionsResultCharting);
            allTypes.Add(PeaksResultCharting);
            allTypes.Add(InjectionRackView);
            allTypes.Add(ComponentTracesPlot);
            allTypes.Add(FractionTrayView);
            allTypes.Add(PeptideResultCharting);
            allTypes.Add(FramePlot);
            return allTypes;
        }
        #endregion // Public methods
    }
}
