namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Encapsulates the parameters to mount a MultiUser ChromeleonClassic 7 data vault.
    /// </summary>
    public class MountChromeleon7MultiUserDataVaultParameters : MountChromeleon7DataVaultParameters
    {
        /// <summary>
        /// Gets or sets the connection string used to connect to the vault database.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Gets or sets the data provider used for communication with the vault database.
        /// </summary>
        public MultiUserDataProvider DataProvider { get; set; }

        /// <summary>
        /// Gets or sets the schema of the multi-user vault (Oracle only).
        /// </summary>
        public string Schema { get; set; }

        /// <summary>
        /// Org Unit for SQL Server databases.
        /// </summary>
        public string OrgUnit { get; set; }
    }
}
