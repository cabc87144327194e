/*
 * Pairs a data source with its shown name: the item name alone for a local URL host, otherwise
 * HOST/item with the host upper-cased. ToString returns that name for list display.
 */
using System;
using System.Globalization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	internal class DataSourceFilter
	{
		public DataSourceFilter(IDataSource dataSource)
		{
			DataSource = dataSource;
			DisplayName = UriHelper.IsHostLocal(DataSource.Url.Host) ? DataSource.Url.ItemName() : String.Format(CultureInfo.CurrentCulture, "{0}/{1}", DataSource.Url.Host.ToUpper(), DataSource.Url.ItemName());
		}

		public string DisplayName { get; set; }
		public IDataSource DataSource { get; set; }

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
