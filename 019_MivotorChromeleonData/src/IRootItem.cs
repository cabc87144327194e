namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// root item for data exchange with data source attached
	/// </summary>
	public interface IRootItem : IParentItem
	{
		/// <summary>
		/// Returns the named data source host or
		/// null if no such data source host exists.
		/// </summary>
		/// <param name="name">data source host name</param>
		/// <returns></returns>
		IDataSourceHost GetHost(string name);

		/// <summary>
		/// Returns the data source hosts list of this root item.
		/// Use this property only for existence checks on hosts
		/// or to add new hosts properly initialized.
		/// </summary>
		IDataSourceHostList DataSourceHosts { get;  }
	}
}
