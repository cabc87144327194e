/*
 * Maps an ADO provider name to the provider that should actually be used. When a sub-filter is
 * registered for that exact name, the lookup is delegated to it; otherwise the name is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class is a simple implementation of IAdoProviderFilter that supports sub-providers for individual providers.
    /// </summary>
    internal class CommonAdoProviderFilter : IAdoProviderFilter
    {
        public CommonAdoProviderFilter(IEnumerable<KeyValuePair<string, IAdoProviderFilter>> subFilters)
        {
            if (subFilters == null)
            {
                throw new ArgumentNullException("subFilters");
            }

            this.Filters = new Dictionary<string, IAdoProviderFilter>();
            foreach (var filter in subFilters)
            {
                // Indexer assignment means a later duplicate key replaces an earlier one instead
                // of throwing.
                this.Filters[filter.Key] = filter.Value;
            }
        }

        public string GetProviderToBeUsed(string provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            IAdoProviderFilter subfilter;
            // The dictionary uses the default string comparison, so provider names match
            // case-sensitively.
            if (this.Filters.TryGetValue(provider, out subfilter))
            {
                return subfilter.GetProviderToBeUsed(provider);
            }

            return provider;
        }

        private IDictionary<string, IAdoProviderFilter> Filters {get; set;}
    }
}
