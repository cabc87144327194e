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
		Chromeleon6Legacy,

		/// <summary>
		/// A data vault on a server outside this installation.
		/// </summary>
		ExternalServer,

		///<summary>
		/// A backup archive registered as a data source: it can be read, but nothing is restored into it.
		///</summary>
		BackupFile,

		///<summary>
		/// The online data of an instrument (no data source of this build is of this kind).
		///</summary>
		Online,

		// The names the data item code uses for the two kinds.
		Chromeleon7 = Chromeleon7Database,
		Chromeleon7DataVault = Chromeleon7Database,
		BrokerSqlServerFile = Chromeleon7Database,
		Chromeleon6 = Chromeleon6Legacy,
		Chromeleon = Chromeleon6Legacy,
		Cm6Base = Chromeleon6Legacy,
		Legacy = Chromeleon6Legacy,
		Local = Chromeleon6Legacy,
		FileSystem = Chromeleon6Legacy,
		FileDataSource = Chromeleon6Legacy,

		///<summary>
		/// The data an instrument keeps itself: a client reads it, but saves nothing into it.
		///</summary>
		Instrument = 4,
		// A vault of information only (shown even where it is a controller's vault).
		InfoVault = 5,
		// The ordinary data vault, as the sequence editor's console names it.
		Standard = Chromeleon7Database,
		// A recycle bin and a secondary accumulation (data gathered by a second client) kept as data
		// sources of their own: no data source of this build is of these kinds (the recycle bin is a
		// folder of its vault).
		RecycleBin = 6,
		SecondaryAccumulation = 7
	}
}
