using System;

namespace Brimerel.Distribution.Helper
{
    /// <summary>
    /// A result that also carries the product code of the package being removed.
    /// </summary>
    public class UninstallEventArgs : ResultEventArgs
    {
        #region Properties

        /// <summary>
        ///     Gets the (Windows Installer) product code being un-installed.
        /// </summary>
        /// <value>The msi product code of the package being using.</value>
        /// <seealso cref="WindowsInstaller.Installer.ProductInfo" />
        public string ProductCode { get; private set; }

        #endregion

        public UninstallEventArgs(string productCode, int result) : base(result)
        {
            // A null, empty or blank product code is rejected, so ProductCode is never blank.
            if (string.IsNullOrWhiteSpace(productCode))
            {
                throw new ArgumentException("productCode");
            }

            ProductCode = productCode;
        }
    }
}
