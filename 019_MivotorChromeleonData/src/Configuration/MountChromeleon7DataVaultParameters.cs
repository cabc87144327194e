namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Encapsulates the parameters to mount a ChromeleonClassic 7 data vault.
    /// </summary>
    public class MountChromeleon7DataVaultParameters
    {
        /// <summary>
        /// Gets or sets the name of the audit trail database for the mount operation.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets whether to ignore an existing other container.
        /// </summary>
        public bool IgnoreWrongServer { get; set; }
    }
}
