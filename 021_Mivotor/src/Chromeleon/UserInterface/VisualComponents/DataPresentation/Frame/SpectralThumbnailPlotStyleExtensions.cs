/*
 * Supplies default styles for spectral thumbnail plots, chosen by detector type, along with the
 * string keys under which their pens are looked up. GetDefaultPlotStyle maps a detector type to
 * one of four private style classes. These share a base that fixes which peak spectra are drawn
 * and that hands out one static pen table. That table is keyed by the constants here and by
 * GetSpectrumKey, so keys and table must stay in step.
 */
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using System.Collections.Generic;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame {

    public static class SpectralThumbnailPlotStyleExtensions {

        /// <summary>
        /// Data id under which a style is stored; the other fields are keys into the pens
        /// dictionary.
        /// </summary>
        public static readonly string SpectralThumbnailPlotStyleDataId = "SpectralThumbnailPlotStyle";
        public static readonly string ApexSpectrumKey = "ApexSpectrum";
        public static readonly string FrontSpectrum1Key = "FrontSpectrum1";
        public static readonly string FrontSpectrum2Key = "FrontSpectrum2";
        public static readonly string TailSpectrum1Key = "TailSpectrum1";
        public static readonly string TailSpectrum2Key = "TailSpectrum2";
        public static readonly string ReferenceSpectrumKey = "ReferenceSpectrum";

        public static string GetSpectrumKey(int index) {
            // The index wraps over eight keys: 0 gives "Spectrum1" and 9 gives "Spectrum2". A
            // negative index keeps its sign under %, so -1 gives "Spectrum0", which has no default
            // pen.
            var n = (index % 8) + 1;
            return "Spectrum" + n;
        }

        /// <summary>
        /// Only UV/VIS (absorbance, PDA, VWD), fluorescence, MS and EC detectors have a default style; any
        /// other detector type throws InvalidOperationException with the enum name as message.
        /// </summary>
        public static ISpectralThumbnailPlotStyle GetDefaultPlotStyle(DetectorType detectorType) {
            // Several detector types share one style, and the style reports a single type for the
            // group. Pda and Vwd get a style whose DetectorType is Absorbance, Fld gets
            // Fluorescence, and Mass gets MSScan.
            switch (detectorType) {
                case DetectorType.Absorbance:
                case DetectorType.Pda:
                case DetectorType.Vwd:
                    return new DefaultUVSpectralThumbnailPlotStyle();

                case DetectorType.Fluorescence:
                case DetectorType.Fld:
                    return new DefaultFluorescenceSpectralThumbnailPlotStyle();

                case DetectorType.MSScan:
                case DetectorType.Mass:
                    return new DefaultMSSpectralThumbnailPlotStyle();

                case DetectorType.ElectrochemicalArray:
                    return new DefaultAmperometrySpectralThumbnailPlotStyle();
            }

            throw new System.InvalidOperationException(detectorType.ToString());
        }

        /// <summary>
        /// Subclasses supply only PlotType and DetectorType, plus any draw-flag overrides. Pens,
        /// the filter and the percentages all come from this class.
        /// </summary>
        private abstract class DefaultSpectralThumbnailPlotStyle : ISpectralThumbnailPlotStyle, IPlotPenProvider {

            public abstract string PlotType { get; }
            public abstract DetectorType DetectorType { get; }

            public IDictionary<string, Pen> Pens {
                get { return s_DefaultPens; }
            }

            /// <summary>
            /// The filter is created on first read and reused after that. Unlike the pens, each
            /// style instance owns its own filter.
            /// </summary>
            public ISpectrumFilter SpectrumFilter {
                get {
                    if (m_SpectrumFilter == null) {
                        m_SpectrumFilter = new SpectrumFilter();
                    }
                    return m_SpectrumFilter;
                }
            }

            /// <summary>
            /// By default the apex and the second front and tail spectra are drawn, and the first
            /// pair is not.
            /// </summary>
            public virtual bool DrawApexSpectrum {
                get { return true; }
            }

            public virtual bool DrawFirstFrontSpectrum {
                get { return false; }
            }

            public virtual bool DrawFirstTailSpectrum {
                get { return false; }
            }

            public virtual bool DrawSecondFrontSpectrum {
                get { return true; }
            }

            public virtual bool DrawSecondTailSpectrum {
                get { return true; }
            }

            /// <summary>
            /// The first front and tail positions default to 10 and the second pair to 50. These
            /// values are returned whether or not the matching spectrum is drawn.
            /// </summary>
            public virtual int FirstFrontSpectrumPercent {
                get { return 10; }
            }

            public virtual int FirstTailSpectrumPercent {
                get { return 10; }
            }

            public virtual int SecondFrontSpectrumPercent {
                get { return 50; }
            }

            public virtual int SecondTailSpectrumPercent {
                get { return 50; }
            }

            private ISpectrumFilter m_SpectrumFilter;

            /// <summary>
            /// A single static table serves every style instance, so editing it through Pens
            /// affects all of them. It holds the reference, apex, two front and two tail keys, plus
            /// Spectrum1 to Spectrum8 to match the range of GetSpectrumKey.
            /// </summary>
            private static readonly IDictionary<string, Pen> s_DefaultPens = new Dictionary<string, Pen> {
                {ReferenceSpectrumKey, new Pen(Color.Red, 0.26f) },
                {ApexSpectrumKey, new Pen(Color.Black, 0.26f)},
                {FrontSpectrum1Key, new Pen(Color.Blue, 0.26f) },
                {FrontSpectrum2Key, new Pen(Color.Green, 0.26f)},
                {TailSpectrum1Key, new Pen(Color.Orange, 0.26f) },
                {TailSpectrum2Key, new Pen(Color.Purple, 0.26f)},
                {"Spectrum1", new Pen(Color.Navy, 0.26f) },
                {"Spectrum2", new Pen(Color.Lime, 0.26f) },
                {"Spectrum3", new Pen(Color.Maroon, 0.26f) },
                {"Spectrum4", new Pen(Color.Magenta, 0.26f) },
                {"Spectrum5", new Pen(Color.Olive, 0.26f) },
                {"Spectrum6", new Pen(Color.Teal, 0.26f) },
                {"Spectrum7", new Pen(Color.Cyan, 0.26f) },
                {"Spectrum8", new Pen(Color.Gold, 0.26f) },
            };
        }

        /// <summary>
        /// This style is used for Absorbance, Pda and Vwd detectors.
        /// </summary>
        private class DefaultUVSpectralThumbnailPlotStyle: DefaultSpectralThumbnailPlotStyle {
            public override string PlotType {
                get { return "Spectra Plot"; }
            }
            public override DetectorType DetectorType {
                get { return DetectorType.Absorbance; }
            }
        }

        private class DefaultFluorescenceSpectralThumbnailPlotStyle : DefaultSpectralThumbnailPlotStyle {
            public override string PlotType {
                get { return "Fluorescence Spectra Plot"; }
            }
            public override DetectorType DetectorType {
                get { return DetectorType.Fluorescence; }
            }
        }

        private class DefaultMSSpectralThumbnailPlotStyle : DefaultSpectralThumbnailPlotStyle {
            public override string PlotType {
                get { return "Mass Spectra Plot"; }
            }
            public override DetectorType DetectorType {
                get { return DetectorType.MSScan; }
            }
        }

        /// <summary>
        /// With its two overrides below, this style draws only the apex spectrum by default,
        /// because the first front and tail spectra are already off in the base.
        /// </summary>
        private class DefaultAmperometrySpectralThumbnailPlotStyle : DefaultSpectralThumbnailPlotStyle {
            public override string PlotType {
                get { return "Amperometry Spectra Plot"; }
            }
            public override DetectorType DetectorType {
                get { return DetectorType.ElectrochemicalArray; }
            }
            public override bool DrawSecondFrontSpectrum {
                get { return false; }
            }
            public override bool DrawSecondTailSpectrum {
                get { return false; }
            }
        }
    }
}
