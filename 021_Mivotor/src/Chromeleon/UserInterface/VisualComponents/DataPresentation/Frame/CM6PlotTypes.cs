/*
 * Holds the string identifiers of ten plot kinds as constants and returns all of them as a list.
 * Each value equals its constant's name, except for the two 3D kinds: their names carry a leading
 * underscore because a C# identifier cannot begin with a digit, while their values do not. The
 * attribute exempts the class from CLS-compliance checks, which would flag public names that begin
 * with an underscore.
 */
#region using

using System.Collections.Generic;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    [System.CLSCompliant(false)]
    public class CM6PlotTypes
    {
        #region Public methods

        /// <summary>
        /// Builds a new list on each call, so a caller may change it without affecting other
        /// callers. The list holds each of the ten constants once, in an order that differs from
        /// the declaration order.
        /// </summary>
        public static IList<string> GetAllTypes()
        {
            IList<string> allTypes = new List<string>();
            allTypes.Add(Chromatogram);
            allTypes.Add(CalibrationPlot);
            allTypes.Add(TrendPlot);
            allTypes.Add(SpectraPlot);
            allTypes.Add(MSpectraPlot);
            allTypes.Add(InjectTrayPlot);
            allTypes.Add(FractionTrayPlot);
            allTypes.Add(CVPlot);
            allTypes.Add( _3DFieldPlot);
            allTypes.Add(_3DAmperometryPlot);
            return allTypes;
        }
        #endregion // Public methods
       
        public const string Chromatogram = "Chromatogram";

        public const string CalibrationPlot = "CalibrationPlot";
		
        public const string TrendPlot = "TrendPlot";
		
        public const string SpectraPlot = "SpectraPlot";
		
        public const string MSpectraPlot = "MSpectraPlot";
		
        public const string _3DFieldPlot = "3DFieldPlot";
		
        public const string _3DAmperometryPlot = "3DAmperometryPlot";
		
        public const string CVPlot = "CVPlot";
		
        public const string FractionTrayPlot = "FractionTrayPlot";
		
        public const string InjectTrayPlot = "InjectTrayPlot";
    }
}
