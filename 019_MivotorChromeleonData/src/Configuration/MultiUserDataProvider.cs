namespace Mivotor.Chromeleon.Data.Configuration
{
	///<summary>
	/// Enumeration to identify the multi-user database provider.
	///</summary>
	public enum MultiUserDataProvider
	{
		///<summary>
		/// Use an Oracle database.
		///</summary>
		Oracle,

		///<summary>
		/// Use a Microsoft SQL Server database.
		///</summary>
		SqlServer
	}
}
