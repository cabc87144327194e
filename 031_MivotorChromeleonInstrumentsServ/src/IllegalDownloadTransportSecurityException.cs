using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Utilities;
using System;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// Signals that a non-encrypted/insufficiently encrypted attempted to sent a blob over.
  /// </summary>
  class IllegalDownloadTransportSecurityException : Exception
  {
    private readonly string m_Message;
    /// <summary>
    /// Constructs an IllegalDownloadTransportSecurityException with the given TransportSecurityCertificateVersion.
    /// </summary>
    /// <param name="transportSecurityCertificateVersion">the current instruments cert version</param>
    /// <param name="dataVaultItemUri">the attempted download URI</param>
    /// <param name="message">the exception message</param>
    public IllegalDownloadTransportSecurityException(TransportSecurityCertificateVersion transportSecurityCertificateVersion, Uri dataVaultItemUri, string message)
    {
      // Builds the message once at construction; the Message override below returns it instead of
      // the base message. dataVaultItemUri must not be null, because ToString is called on it.
      m_Message =
        string.Format(
          Resources.Error_General_Transport_Security_Message,
          transportSecurityCertificateVersion,
          dataVaultItemUri.ToString(),
          message);
    }

    public override string Message
    {
      get { return m_Message; }
    }
  }
}
