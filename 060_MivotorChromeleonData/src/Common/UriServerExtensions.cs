// URL helper of the data layer that no file declared (020's transaction package creation finds the
// data vault server of a controller vault URL).
using System;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Server URL helper of the data layer.</summary>
    public static class UriServerExtensions
    {
        /// <summary>The URL of the data vault server (the host item) an item URL points into, e.g. "chrom://h" for "chrom://h/Vault/F/Seq.seq".</summary>
        public static Uri GetDataVaultServerUri(this Uri itemUri)
        {
            if (itemUri == null)
                throw new ArgumentNullException("itemUri");

            return new Uri(itemUri.GetLeftPart(UriPartial.Authority));
        }
    }
}
