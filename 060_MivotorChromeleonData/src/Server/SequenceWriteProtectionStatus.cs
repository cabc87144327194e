/*
 * Carries a sequence id together with a redirect URL, a redirect user id and an electronic
 * signature status; it contains no logic.
 */
using System;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SequenceWriteProtectionStatus
  {
    public SequenceWriteProtectionStatus()
    { }

    public Guid SequenceId
    {
      get;
      set;
    }

    public Uri RedirectUrl
    {
      get;
      set;
    }

    public Guid RedirectUserId
    {
      get;
      set;
    }

    public SignatureStatus ElectronicSignatureStatus
    {
      get;
      set;
    }
  }
}
