using System.Text.RegularExpressions;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>The names of smoothing filters as shown.</summary>
    public static class SmoothingAlgorithmExtensions
    {
        /// <summary>The words of the filter's name, e.g. "Savitzky Golay" or "No Smoothing".</summary>
        public static string ToLocalizedString(this SmoothingAlgorithm parameter)
        {
            return Regex.Replace(parameter.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
