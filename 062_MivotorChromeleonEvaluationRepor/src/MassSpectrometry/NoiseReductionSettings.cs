using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    /// <summary>
    /// The setting used in the mass spectra noise reduction procedures.
    /// </summary>
    public class NoiseReductionSettings
    {
        /// <summary>
        /// The identifiers are stored with their quotes, so FromFormula matches only quoted tokens.
        /// An unquoted p, # or % is not recognised.
        /// </summary>
        private static readonly string s_FixedThresholdIdentifier = StringHelper.Quote("#");
        private static readonly string s_RelativeThresholdIdentifier = StringHelper.Quote("%");
        private static readonly string s_UseProcessingMethodIdentifier = StringHelper.Quote("p");

        private IMsNoiseReduction m_NoiseReduction;

        /// <summary>
        /// Gets or sets a flag indicating whether the parameters are defined in the
        /// processing method
        /// </summary>
        public bool UseProcessingMethod { get; set; }

        /// <summary>
        /// Gets or sets noise reduction.
        /// </summary>
        public IMsNoiseReduction NoiseReduction
        {
            get
            {
                // The noise reduction object is created lazily, so the getter never returns null.
                // Reading it, even in ToFormula, creates a default instance.
                if (m_NoiseReduction == null)
                {
                    m_NoiseReduction = new MsNoiseReduction();
                }

                return m_NoiseReduction;
            }

            set
            {
                if (value != m_NoiseReduction)
                {
                    m_NoiseReduction = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the NoiseReductionSettings class.
        /// </summary>
        public NoiseReductionSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NoiseReductionSettings
        /// class based on an existing instance.
        /// </summary>
        /// <param name="noiseReduction">The noise reduction instance to be copied.</param>
        public NoiseReductionSettings(IMsNoiseReduction noiseReduction)
        {
            if (noiseReduction == null)
            {
                throw new ArgumentNullException("noiseReduction");
            }

            // A private copy is stored so later changes to the caller's object do not affect these
            // settings.
            m_NoiseReduction = CopyNoiseReduction(noiseReduction);
        }

        /// <summary>
        /// Initializes a new instance of the NoiseReductionSettings
        /// class based on an existing instance.
        /// </summary>
        /// <param name="noiseReductionSettings">Instance to be copied.</param>
        public NoiseReductionSettings(NoiseReductionSettings noiseReductionSettings)
        {
            if (noiseReductionSettings == null)
            {
                throw new ArgumentNullException("noiseReductionSettings");
            }

            UseProcessingMethod = noiseReductionSettings.UseProcessingMethod;
            // UseProcessingMethod is copied separately because it is not part of the noise
            // reduction object.
            m_NoiseReduction = CopyNoiseReduction(noiseReductionSettings.NoiseReduction);
        }

        /// <summary>
        /// Convert the current settings into a a parameter list used in ReportFormula.
        /// </summary>
        /// <param name="settings">The settings to be converted.</param>
        /// <param name="format">The number format used in converting the settings into a formula.</param>
        /// <returns>A parameters list used in ReportFormula.</returns>
        public static IEnumerable<string> ToFormula(NoiseReductionSettings settings, NumberFormatInfo format)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // If the method flag is off and the mode is neither Fixed nor Relative, the identifier
            // stays empty and no arguments are written.
            string identifier = string.Empty;
            double threshold = 0.0;
            // The processing-method flag takes precedence over the mode, so no threshold is
            // written even when one is set.
            if (settings.UseProcessingMethod)
            {
                identifier = s_UseProcessingMethodIdentifier;
            }
            else if (settings.NoiseReduction.Mode == MsNoiseReductionMode.FixedThreshold)
            {
                identifier = s_FixedThresholdIdentifier;
                // A missing threshold is written as zero, and the check below then leaves it out
                // altogether.
                threshold = (double)(settings.NoiseReduction.FixedThreshold.Value ?? 0);
            }
            else if (settings.NoiseReduction.Mode == MsNoiseReductionMode.RelativeThreshold)
            {
                identifier = s_RelativeThresholdIdentifier;
                threshold = (double)(settings.NoiseReduction.RelativeThreshold.Value ?? 0);
            }

            List<string> arguments = new List<string>();
            if (!string.IsNullOrEmpty(identifier))
            {
                arguments.Add(identifier);
                // A zero threshold is left out, so a fixed mode with threshold 0 is written as the
                // identifier alone. FromFormula does not read that back as Fixed mode.
                if (threshold != 0)
                {
                    arguments.Add(threshold.ToString(format));
                }
            }

            return arguments;
        }

        /// <summary>
        /// Create the NoiseReductionSettings instance from the arguments and its
        /// number format used in the formulas.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="format">The number format information.</param>
        /// <returns>The created NoiseReductionSettings instance.</returns>
        public static NoiseReductionSettings FromFormula(string[] arguments, NumberFormatInfo format)
        {
            NoiseReductionSettings noiseReductionSettings = new NoiseReductionSettings();

            // The arguments are scanned for the first recognised identifier. Scanning stops at the
            // processing-method flag or at the first Fixed or Relative identifier whose following
            // number parses.
            for (int i = 0; i < arguments.Length; i++)
            {
                if (string.Equals(arguments[i], s_UseProcessingMethodIdentifier, StringComparison.OrdinalIgnoreCase))
                {
                    noiseReductionSettings.UseProcessingMethod = true;
                    break;
                }

                MsNoiseReductionMode mode = MsNoiseReductionMode.None;
                if (string.Equals(arguments[i], s_FixedThresholdIdentifier, StringComparison.OrdinalIgnoreCase))
                {
                    mode = MsNoiseReductionMode.FixedThreshold;
                }
                else if (string.Equals(arguments[i], s_RelativeThresholdIdentifier, StringComparison.OrdinalIgnoreCase))
                {
                    mode = MsNoiseReductionMode.RelativeThreshold;
                }

                // An identifier must be followed by a parsable number to count. An identifier that
                // is last in the list, or followed by text that is not a number, is skipped and
                // the scan goes on.
                if ((i < arguments.Length - 1) && 
                    (mode == MsNoiseReductionMode.FixedThreshold ||
                    mode == MsNoiseReductionMode.RelativeThreshold))
                {
                    double threshold;
                    if (double.TryParse(arguments[i + 1], NumberStyles.Float, format, out threshold))
                    {
                        // The mode is set only after the number has parsed, so an identifier whose
                        // threshold is unreadable leaves the mode unchanged.
                        noiseReductionSettings.NoiseReduction.Mode = mode;
                        if (mode == MsNoiseReductionMode.FixedThreshold)
                        {
                            noiseReductionSettings.NoiseReduction.FixedThreshold.Value = threshold;
                        }
                        else
                        {
                            noiseReductionSettings.NoiseReduction.RelativeThreshold.Value = threshold;
                        }

                        break;
                    }
                }
            }

            return noiseReductionSettings;
        }

        /// <summary>
        /// Determines if the noise reduction settings are equal.
        /// </summary>
        /// <param name="x">The source noise reduction instance.</param>
        /// <param name="y">The destination noise reduction instance.</param>
        /// <returns>True if equal, false if not.</returns>
        public static bool NoiseReductionEquals(IMsNoiseReduction x, IMsNoiseReduction y)
        {
            // Two nulls count as equal, while exactly one null makes the pair unequal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x != null && y != null &&
                x.Mode == y.Mode &&
                x.RelativeThreshold.Value == y.RelativeThreshold.Value &&
                x.FixedThreshold.Value == y.FixedThreshold.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies a report noise reduction.
        /// </summary>
        /// <param name="noiseReduction">The noise reduction to be copied.</param>
        /// <returns>The cloned instance.</returns>
        public static IMsNoiseReduction CopyNoiseReduction(IMsNoiseReduction noiseReduction)
        {
            // Only the mode and the two threshold values are carried over into a new
            // MsNoiseReduction, whatever concrete type the source has. A null source is not
            // checked here.
            IMsNoiseReduction newReduction = new MsNoiseReduction();
            newReduction.Mode = noiseReduction.Mode;
            newReduction.RelativeThreshold.Value = noiseReduction.RelativeThreshold.Value;
            newReduction.FixedThreshold.Value = noiseReduction.FixedThreshold.Value;

            return newReduction;
        }
    }
}
