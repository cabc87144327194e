/*
 * Keeps failure records keyed by their name lower-cased with the invariant culture, so lookups
 * must pass a lower-cased key.
 */
namespace Mivotor.Chromeleon.Data
{
    using System.Collections.ObjectModel;
    using System.Globalization;

    internal class FailedDataSourceHostCollection : KeyedCollection<string, FailedDataSourceHost>
    {
        protected override string GetKeyForItem(FailedDataSourceHost item)
        {
            return item.Name.ToLower(CultureInfo.InvariantCulture);
        }
    }
}
