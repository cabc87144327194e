/*
 * Chains connection-string filters by ADO.NET provider name. The constructor groups the given
 * filters by provider and keeps their order. Apply runs the group for the requested provider in
 * that order, feeding each filter's output into the next. A provider with no registered filters
 * gets its connection string back unchanged.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Server {
    internal class CommonConnectionStringFilter : IConnectionStringFilter {
        /// <summary>
        /// Creates an instance of the object. 
        /// </summary>
        /// <param name="subFilters"></param>
        /// <exception cref="ArgumentNullException"><paramref  name="subFilters"/> is <see langword="null" />.</exception>
        public CommonConnectionStringFilter(IEnumerable<KeyValuePair<string, IConnectionStringFilter>> subFilters) {
            if (subFilters == null) {
                throw new ArgumentNullException("subFilters");
            }
            this.SubFilters = new Dictionary<string, IList<IConnectionStringFilter>>();

            IList<IConnectionStringFilter> connectionStringFilters;
            foreach (var pair in subFilters) {

                if (!this.SubFilters.TryGetValue(pair.Key, out connectionStringFilters)) {
                    connectionStringFilters = new List<IConnectionStringFilter>();
                    this.SubFilters[pair.Key] = connectionStringFilters;
                }

                connectionStringFilters.Add(pair.Value);
            }
        }
        /// <inheritdoc/>
        public string Apply(string adoProvider, string connectionString, bool localConnection) {
            if (string.IsNullOrEmpty(adoProvider)) {
                throw new StringArgumentNullOrEmptyException("adoProvider");
            }
            if (string.IsNullOrEmpty(connectionString)) {
                throw new StringArgumentNullOrEmptyException("connectionString");
            }

            IList<IConnectionStringFilter> connectionStringFilters;
            // The lookup uses the dictionary's default comparer, so the provider name must match a
            // key exactly, including case.
            if (this.SubFilters.TryGetValue(adoProvider, out connectionStringFilters)) {
                foreach (var connectionStringFilter in connectionStringFilters) {
                    // Order matters here: with the pooling filter registered before the local
                    // filter for one provider, the local filter receives the string the pooling
                    // filter returned.
                    connectionString = connectionStringFilter.Apply(adoProvider, connectionString, localConnection);
                }
            }

            return connectionString;
        }

        private IDictionary<string, IList<IConnectionStringFilter>> SubFilters { get; set; }
    }
}
