using System;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Encapsulates the parameters to create a StandardUser CE7 data vault.
    /// </summary>
    public class CreateChromeleon7StandardDataVaultParameters : CreateChromeleon7DataVaultParameters
    {
        /// <summary>
        /// Gets or sets the folder path of the data files of the data vault.
        /// </summary>
        public string DataVaultFolderPath { get; set; }

        /// <summary>
        /// Checks whether the properties are correctly set.
        /// </summary>
        /// <returns>
        /// <c>null</c> if the properties are correctly set, otherwise a
        /// corresponding expcetion.
        /// </returns>
        public override Exception CheckProperties()
        {
            // Base checks come first, so a missing folder path is reported only once the name and
            // settings are valid.
            var exception = base.CheckProperties();
            if (null != exception)
            {
                return exception;
            }
            if (string.IsNullOrWhiteSpace(DataVaultFolderPath))
            {
                return new ArgumentException("Must not be null or whitespace", "DataVaultFolderPath");
            }
            return null;
        }
    }
}
