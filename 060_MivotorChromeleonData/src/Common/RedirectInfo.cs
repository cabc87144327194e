/*
 * A mutable record of a redirect. It holds the original and redirect URLs, the matching item ids,
 * the original vault's settings and versions, and the user. Its ToString gives a compact log form.
 */
using System;

using JetBrains.Annotations;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common
{
  public class RedirectInfo : IRedirectInfo
  {
    /// <summary>
    /// OriginalDataVaultSettings is created here and its setter is private. Callers therefore
    /// change that one instance rather than replace it.
    /// </summary>
    public RedirectInfo()
    {
      OriginalDataVaultSettings = new Chromeleon7DataVaultSettings( );
    }


    /// <summary>
    /// The NotNull annotations are not enforced: the Uri and Version properties stay null until
    /// they are assigned.
    /// </summary>
    [NotNull]
    public virtual Uri RedirectUrl
    {
      get;
      set;
    }

    [NotNull]
    public virtual Uri OriginalUrl
    {
      get;
      set;
    }

    [CanBeNull]
    public virtual IIdentity User
    {
      get;
      set;
    }

    [NotNull]
    public virtual Chromeleon7DataVaultSettings OriginalDataVaultSettings
    {
      get;
      private set;
    }

    [NotNull]
    public virtual Version OriginalDataVaultSchemaVersion
    {
      get;
      set;
    }

    [NotNull]
    public Version OriginalDataVaultServiceVersion 
    { 
      get; 
      set; 
    }

    [NotNull]
    public Version XVaultServiceVersion
    {
      get;
      set;
    }

    public virtual Guid OriginalItemId
    {
      get;
      set;
    }

    public virtual Guid RedirectedItemId
    {
      get;
      set;
    }

    public virtual bool UsesMSDevice
    {
      get;
      set;
    }


    #region Overrides

    /// <summary>
    /// string.Format writes null URLs as empty text, so this does not throw before the URLs are
    /// set.
    /// </summary>
    public override string ToString()
    {
      return string.Format( "R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]", OriginalUrl, RedirectUrl, OriginalItemId, RedirectedItemId );
    }

    #endregion
  }
}
