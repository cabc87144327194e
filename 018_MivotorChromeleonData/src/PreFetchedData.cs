/*
 * Plain data holders and a fixed placeholder for redirect information. PreFetchedData carries the
 * creation and last-update log entries, a comment and a lock flag, and the instrument variant adds
 * server and instrument names. RedirectInfoStub is a single shared IRedirectInfo that describes no
 * redirection: its URLs, user and versions read as null, its Guid and bool properties throw on
 * read, and every setter throws. Its nested settings object reports every feature as disabled and
 * rejects changes, so code that reads through the stub sees a fixed, read-only state.
 */
using System;

using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
  //-----------------------------------------------------------------------------
	internal class PreFetchedData
	{
    /// <summary>
    /// The log entries stay null until a caller assigns them; no default entry is supplied.
    /// </summary>
    private ITransactionLogEntry m_CreationLogEntry = null;
    private ITransactionLogEntry m_LastUpdateLogEntry = null;
    private string m_Comment = null;
    private bool m_Locked = false;
    
    public PreFetchedData() {}
    //-----
    public ITransactionLogEntry CreationLogEntry 
    { 
      get { return m_CreationLogEntry; }
      set { m_CreationLogEntry = value; }
    }
    //-----
    public ITransactionLogEntry LastUpdateLogEntry 
    { 
      get { return m_LastUpdateLogEntry; }
      set { m_LastUpdateLogEntry = value; }
    }
    //-----
    public string Comment
    {
      // A stored null reads back as an empty string, so this getter never returns null.
      get { return m_Comment ?? string.Empty; }
      set 
      { 
        // An empty string is stored as null, so assigning "" or null leads to the same state, and
        // both read back as "".
        if ((value != null) && (value.Length == 0)) 
        {
          value = null; 
        }
        m_Comment = value;
      }
    }
    //-----
    public bool Locked
  			{
      get { return m_Locked; }
      set { m_Locked = value; }
    }
    //-----
  }
  //=============================================================================
	internal class InstrumentPreFetchedData : PreFetchedData
  {
    /// <summary>
    /// Unlike Comment, these start as empty strings but keep a null if one is assigned, so they can
    /// return null.
    /// </summary>
    private string  m_Server = string.Empty;
    private string  m_Instrument = string.Empty;
    //---------------------
    public InstrumentPreFetchedData() {}
    //---------------------
    public string Server 
    { 
      get { return m_Server; }
      set { m_Server = value; }
    }
    //---------------------
    public string Instrument 
    { 
      get { return m_Instrument; }
      set { m_Instrument = value; }
    }
    //---------------------
  }
  //=============================================================================
	public class RedirectInfoStub : IRedirectInfo
	{
    //-----
    private static readonly RedirectInfoStub s_InfoInstance = new RedirectInfoStub();
    /// <summary>
    /// The private constructor allows only the one static instance, so only one settings stub ever
    /// exists.
    /// </summary>
    private readonly Chromeleon7DataVaultSettingsStub m_DataVaultSettings = new Chromeleon7DataVaultSettingsStub();
    //-----
    private class Chromeleon7DataVaultSettingsStub : Chromeleon7DataVaultSettings
    {
      //-----
      public Chromeleon7DataVaultSettingsStub() { }
      //-----
      public override bool ItemAuditTrailEnabled
      {
        // Every flag reads as disabled, and each setter and SetAllSettings throw, so the stub's
        // settings cannot be changed.
        get => false;
        set => throw new NotSupportedException();
      }
      //-----
      public override bool VersioningEnabled
      {
        get => false;
        set => throw new NotSupportedException();
      }
      //-----
      public override bool PrivilegedActionsEnabled
      {
        get => false;
        set => throw new NotSupportedException();
      }
      //-----
      public override void SetAllSettings(Chromeleon7DataVaultSettings otherSettings)
      {
        throw new NotSupportedException();
      }
      //-----
    }
    //-----
    private RedirectInfoStub() { }
    //-----
    public Chromeleon7DataVaultSettings OriginalDataVaultSettings => m_DataVaultSettings;
    //-----
    public Uri OriginalUrl { get => null; set => throw new NotSupportedException(); }
    //-----
    public Uri RedirectUrl { get => null; set => throw new NotSupportedException(); }
    //-----
    public Mivotor.Chromeleon.Common.UserManagement.Data.IIdentity User { get => null; set => throw new NotSupportedException(); }
    //-----
    public Version OriginalDataVaultSchemaVersion { get => null; set => throw new NotSupportedException(); }
    //-----
    public Version OriginalDataVaultServiceVersion { get => null; set => throw new NotSupportedException(); }
    //-----
    public Version XVaultServiceVersion { get => null; set => throw new NotSupportedException(); }
    //-----
    public Guid OriginalItemId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    //-----
    public Guid RedirectedItemId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    //-----
    public bool UsesMSDevice { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    //-----
    public static IRedirectInfo Instance => s_InfoInstance;
    //-----
    public override string ToString()
    {
      // The item ids are written as fixed text because their getters throw, and reading them would
      // make ToString fail; the null URLs are formatted as empty text.
      return string.Format ("R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]",
            OriginalUrl, RedirectUrl, "Not Supported", "Not Supported");
    }
    //-----
  }
	//=============================================================================
}
