using System;

namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    /// <summary>
    /// Arguments for events that indicate a change in the selected Data Vault.
    /// </summary>
    public class DataVaultChangedEventArgs : EventArgs
    {
        #region Fields

        private readonly Uri m_SelectedDataSourceUrl;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="selectedDataSourceUrl">
        /// The new value of the <see cref="SelectedDataSource"/> member.
        /// </param>
        public DataVaultChangedEventArgs(Uri selectedDataSourceUrl)
        {
            // Stored as given; null is not rejected, so handlers may receive a null
            // SelectedDataSource.
            m_SelectedDataSourceUrl = selectedDataSourceUrl;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the URL that identifies the newly selected Data Vault.
        /// </summary>
        public Uri SelectedDataSource {
            get { return this.m_SelectedDataSourceUrl; }
        }

        #endregion // Properties
    }
}
