/*
 * Maps the query names of Frame figures to the names shown for them. A static dictionary holds a
 * display name for each of the sixteen constants, and GetDisplayName looks one up, falling back to
 * the name it was given.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// The names of the properties of a <see cref="Frame"/> that can be queried (as the frame
    /// report category names its variables), and the names shown for them.
    /// </summary>
    public static class FramePropertyInfo
    {
        public const string FrameId = "frameId";
        public const string ComponentId = "componentId";
        public const string Mass = "mass";
        public const string RetentionTime = "retentionTime";
        public const string WeightedMass = "weightedMass";
        public const string Ratio = "ratio";
        public const string StdDev = "stdDev";
        public const string Probability = "probability";
        public const string MaxChange = "maxChange";
        public const string ComponentScore = "componentScore";
        public const string BaseComponent = "baseComponent";
        /// <summary>
        /// The three pattern recognition names are shortened to a "pr" prefix, so they differ from
        /// the Frame property names.
        /// </summary>
        public const string PatternRecognitionElement = "prElement";
        public const string PatternRecognitionRoot = "prRoot";
        public const string PatternRecognitionSize = "prSize";
        public const string Charge = "charge";
        public const string MolecularWeight = "molecularWeight";

        /// <summary>
        /// The default comparer is case-sensitive, so "Mass" finds no entry and is shown as "Mass"
        /// unchanged. Two constants with equal values would make the initializer throw when the
        /// type is first used.
        /// </summary>
        private static readonly Dictionary<string, string> s_DisplayNames = new Dictionary<string, string>
        {
            { FrameId, "Frame Id" },
            { ComponentId, "Component Id" },
            { Mass, "Mass" },
            { RetentionTime, "Retention Time" },
            { WeightedMass, "Weighted Mass" },
            { Ratio, "Ratio" },
            { StdDev, "Std Dev" },
            { Probability, "Probability" },
            { MaxChange, "Max Change" },
            { ComponentScore, "Component Score" },
            { BaseComponent, "Base Component" },
            { PatternRecognitionElement, "PR Element" },
            { PatternRecognitionRoot, "PR Root" },
            { PatternRecognitionSize, "PR Size" },
            { Charge, "Charge" },
            { MolecularWeight, "Molecular Weight" },
        };

        /// <summary>The name shown for a property; an unknown name is shown as it is.</summary>
        public static string GetDisplayName(string propertyName)
        {
            string displayName;
            // The null check keeps TryGetValue from throwing; null returns null. "prRoot" gives
            // "PR Root", while "area" gives "area".
            return propertyName != null && s_DisplayNames.TryGetValue(propertyName, out displayName) ? displayName : propertyName;
        }
    }
}
