namespace Mivotor.Chromeleon.Data.Configuration
{
	///<summary>
	/// Enumeration to identify data source types.
	///</summary>
	public enum DataSourceType
	{
		///<summary>
		/// The Chromeleon 7 multi-user database is used to store devices, methods, sequences, and data (see MultiUserDataProvider for further device options such as Oracle or MS SQL Server).
		///</summary>
		Chromeleon7Database,

		///<summary>
		/// The Legacy Chromeleon 6.8 file system is used to store chromatography data in *.CDM files and peripheral information in the Chromeleon System Database.
		///</summary>
		Chromeleon6Legacy
	}
}
