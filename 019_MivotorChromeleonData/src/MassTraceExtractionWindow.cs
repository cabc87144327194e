using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Names of the properties defined by the interface <see cref="IMassTraceExtractionWindow"/>
    /// </summary>
    public static class MassTraceExtractionWindowPropertyNames
    {
		/// <summary>
		/// The name of the UseRetentionTime property.
		/// </summary>
        public static readonly string UseRetentionTime = "UseRetentionTime";

		/// <summary>
		/// The name of the ExtractionTime property.
		/// </summary>
		public static readonly string ExtractionTime = "ExtractionTime";

		/// <summary>
		/// The name of the UseRetentionWindow property.
		/// </summary>
		public static readonly string UseRetentionWindow = "UseRetentionWindow";

		/// <summary>
		/// The name of the ExtractionWindowInterpretation property.
		/// </summary>
		public static readonly string ExtractionWindowInterpretation = "ExtractionWindowInterpretation";

		/// <summary>
		/// The name of the ExtractionWindow property.
		/// </summary>
		public static readonly string ExtractionWindow = "ExtractionWindow";
    }

    /// <summary>
    /// Provides helper methods for mass trace extraction window.
    /// </summary>
    public static class MassTraceExtractionWindowHelper
    {
        /// <summary>
        /// Determines whether two instances of mass trace extraction window are equal.
        /// Two mass trace extraction windows are equal if they contain the same values.
        /// </summary>
        /// <param name="original">A mass trace extraction window.</param>
        /// <param name="other">The other mass trace extraction window.</param>
        /// <returns><c>true</c> if both mass trace extraction windows are equal.</returns>
        public static bool IsEqual(this IMassTraceExtractionWindow original, IMassTraceExtractionWindow other)
        {
            if (ReferenceEquals(original, other))
            {
                return true;
            }
            if (original == null || other == null)
            {
                return false;
            }
            // Differing flags decide the result at once; the value comparisons below apply only
            // when the flags match.
            if ((original.UseRetentionTime != other.UseRetentionTime)
                || (original.UseRetentionWindow != other.UseRetentionWindow))
            {
                return false;
            }
            // With retention time in use, the extraction time is ignored.
            if (!original.UseRetentionTime
                && !TypeNumericHelper.IsEqualValue(original.ExtractionTime, other.ExtractionTime))
            {
                return false;
            }
            // With the retention window in use, the explicit window and its interpretation are
            // ignored.
            return original.UseRetentionWindow
                   || (TypeNumericHelper.IsEqualValue(original.ExtractionWindow, other.ExtractionWindow)
                          && (original.ExtractionWindowInterpretation == other.ExtractionWindowInterpretation));
        }

        /// <summary>
        /// Gets the hash code of some mass trace extraction window
        /// that fulfills the contract that for two equal mass trace extraction windows
        /// the hash code of both windows is the same.
        /// </summary>
        /// <param name="window">The original window.</param>
        public static int GetComparerHashCode(this IMassTraceExtractionWindow window)
        {
            if (window == null)
            {
                return 0;
            }
            // Flag constants keep the four flag combinations apart, as in the mass trace settings
            // hash.
            var hashCode = (window.UseRetentionTime ? 2 : 1) ^ (window.UseRetentionWindow ? 8 : 4);
            if (!window.UseRetentionTime)
            {
                hashCode ^= TypeNumericHelper.GetValueHashCode(window.ExtractionTime);
            }
            if (!window.UseRetentionWindow)
            {
                // The interpretation is shifted left by 6 so it lands above the flag bits 1 to 8
                // and cannot cancel them.
                hashCode ^= ((int)window.ExtractionWindowInterpretation) << 6;
                hashCode ^= TypeNumericHelper.GetValueHashCode(window.ExtractionWindow);
            }
            return hashCode;
        }

        /// <summary>
        /// Gets the absolute minimum and maximum extraction range of this window
        /// for a specified component.
        /// </summary>
        /// <param name="window">Extraction window to evaluate.</param>
        /// <param name="component">Component on which the extraction is based on.</param>
        public static Range<double> EvaluateRange(this IMassTraceExtractionWindow window, IComponent component)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            var time = EffectiveExtractionTime(window, component);
            var tolerance = EffectiveExtractionWindow(window, component);

            // The range is symmetric around the time: for example time 10 and tolerance 3 give 7
            // to 13.
            return new Range<double>(time - tolerance, time + tolerance);
        }

        /// <summary>
        /// Gets the extraction time of this window for a specified component.
        /// </summary>
        /// <param name="window">Extraction window to evaluate.</param>
        /// <param name="component">Component on which the extraction is based on.</param>
        public static double EffectiveExtractionTime(this IMassTraceExtractionWindow window, IComponent component)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // A missing retention or extraction time counts as 0.
            return window.UseRetentionTime ? component.Retention.AbsoluteRetentionTime ?? 0d : window.ExtractionTime.Value ?? 0d;
        }

        /// <summary>
        /// Gets the extraction window of this window for a specified component.
        /// </summary>
        /// <param name="window">Extraction window to evaluate.</param>
        /// <param name="component">Component on which the extraction is based on.</param>
        /// <remarks>The returned windows range is half the retention window, e.g.
        /// the absolute + and -3 range of retention time 10 min is <code>EffectiveExtractionWindow = 3</code>.</remarks>
        public static double EffectiveExtractionWindow(this IMassTraceExtractionWindow window, IComponent component)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            double tolerance;
            WindowInterpretation interpretation;
            // The window width and interpretation come from the component or from the window,
            // depending on the flag; a missing width throws instead of defaulting.
            if (window.UseRetentionWindow)
            {
                interpretation = component.Window.Interpretation;
                // ReSharper disable once PossibleInvalidOperationException
                tolerance = component.Window.Width.Value.Value;
            }
            else
            {
                interpretation = window.ExtractionWindowInterpretation;
                // ReSharper disable once PossibleInvalidOperationException
                tolerance = window.ExtractionWindow.Value.Value;
            }

            // Absolute widths are used as they are.
            if (interpretation == WindowInterpretation.Absolute)
            {
                return tolerance;
            }
            // Any interpretation other than Absolute is read as a percentage of the extraction
            // time.
            var time = EffectiveExtractionTime(window, component);

            // For example a time of 10 min and a width of 5 give 10 * 0.05 = 0.5 min.
            return time * (tolerance / 100.0);
        }
    }
}
