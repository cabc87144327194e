/*
 * Holds the default pens for chromatogram plots and the data id under which a pen provider is
 * stored. GetDefaultPenProvider accepts only the "Chromatogram" plot type.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame {

    public static class PlotPenProviderExtensions {

        public const string PlotPenProviderDataId = "PlotPenProvider";

        /// <summary>
        /// Any plot type other than "Chromatogram", null included, falls through to an
        /// InvalidOperationException whose message is the given value.
        /// </summary>
        public static IPlotPenProvider GetDefaultPenProvider(string plotType) {
            switch (plotType) {
                case "Chromatogram":
                    return new DefaultChromatogramPlotPenProvider();
            }

            throw new System.InvalidOperationException(plotType);
        }

        /// <summary>
        /// Eight stock system pens in the same color order as the chromatogram provider's
        /// dictionary, from Black through Teal.
        /// </summary>
        public static readonly IList<Pen> DefaultPens = new List<Pen> {
            Pens.Black, 
            Pens.Blue, 
            Pens.Magenta, 
            Pens.Maroon, 
            Pens.Lime, 
            Pens.Cyan, 
            Pens.Gray, 
            Pens.Teal 
        };

        /// <summary>
        /// Each instance hands out the same static dictionary. A change made through one provider's
        /// Pens is therefore seen by every chromatogram provider.
        /// </summary>
        private class DefaultChromatogramPlotPenProvider : IPlotPenProvider {
            public string PlotType {
                get { return "Chromatogram"; }
            }

            public IDictionary<string, Pen> Pens {
                get { return s_DefaultPens; }
            }

            /// <summary>
            /// The keys run from Chromatogram1 to Chromatogram8, and every pen is 0.26 wide.
            /// </summary>
            private static readonly IDictionary<string, Pen> s_DefaultPens = new Dictionary<string, Pen> {
                {"Chromatogram1", new Pen(Color.Black, 0.26f)},
                {"Chromatogram2", new Pen(Color.Blue, 0.26f) },
                {"Chromatogram3", new Pen(Color.Magenta, 0.26f) },
                {"Chromatogram4", new Pen(Color.Maroon, 0.26f) },
                {"Chromatogram5", new Pen(Color.Lime, 0.26f) },
                {"Chromatogram6", new Pen(Color.Cyan, 0.26f) },
                {"Chromatogram7", new Pen(Color.Gray, 0.26f) },
                {"Chromatogram8", new Pen(Color.Teal, 0.26f) }
           };
        }
    }
}
