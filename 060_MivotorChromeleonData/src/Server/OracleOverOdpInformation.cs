namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about the Oracle database
    /// (size, size limitation, etc)
    /// </summary>
    internal class OracleOverOdpInformation : DatabaseInformation
    {
        #region constructors

        public OracleOverOdpInformation()
        {}
        #endregion

        #region DatabaseInformation overrides

        public override bool GetIsSizeLimitedEdition()
        {
            return false;
        }

        public override long GetEditionDatabaseSizeLimit()
        {
            // A value of -1 means no limit is known. Likewise, used size returns -1 because it is
            // not measured.
            return -1;
        }

        public override long GetUsedDatabaseSize()
        {
            return -1;
        }
        #endregion
    }
}
