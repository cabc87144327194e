using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Builds the custom spectra filter of a spectra library screening from the rules of the
    /// older data system's screening (version 6): deviations allowed, the number of relative
    /// extrema, and the restriction texts.
    /// </summary>
    public interface ICm6CustomSpectraFilterBuilder
    {
        void AddGreatestRelativeMaximumDevivationRule(double value);

        void AddMaxKovatsIndexRelativeDeviationRule(double value);

        void AddMaxRetentionIndexRelativeDeviationRule(double value);

        void AddMaxRetentionTimeRelativeDeviationRule(double value);

        void AddCheckNumberOfRelativeExtremaRule();

        void AddRulesForRestrictions(IEnumerable<string> rules);

        /// <summary>Writes the rules added so far to the filter.</summary>
        void WriteTo(ICustomSpectraFilter filter);
    }

    /// <summary>Makes builders of custom spectra filters; the program registers one as a service.</summary>
    public interface ICm6CustomSpectraFilterBuilderFactory
    {
        /// <summary>A new builder with no rules.</summary>
        ICm6CustomSpectraFilterBuilder CreateBuilder();
    }
}
