using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

using ChromIceUri = System.Uri;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// This class holds the names and ids of all instruments known to this
  /// Instrument Controller Server.  In addition, an instance of this class holds
  /// all of the other data that is needed to support an instrument in this controller.
  /// </summary>
  /// <remarks>
  /// Any public members can be accessed from other threads.  The return values
  /// are not copies nor immutable, so the caller must be careful in handling them.
  /// </remarks>
  internal class InstrumentData : IDisposable
  {
    #region Fields

    /// <summary>
    /// Doubles as the instrument's id and is never null or empty; the constructor and the Name
    /// setter both reject an empty value.
    /// </summary>
    private string m_Name;
    private ChromIceUri m_Url;

    private IList<IAccessControlEntry> m_AccessControlList;

    private QueueSettings m_QueueSettings;

    private LogonUserData m_ControllingUserData;

    private readonly DeviceTimetables m_GradientTimetable;

    private ChromIceUri m_LastStartedInstrumentMethodUrl;
    private IInstrumentMethod m_LastStartedMethod;
    private ChromIceUri m_RemoteLocationOfLastStartedMethod;

    // The collection of some but not all LongTermCommands.  (Only includes those needing the
    // extra functionality enabled by this feature.)
    private readonly List<ILongTermCommand> m_LongTermCommands;

    // The transient sequence can hold either a single injection or entire transient sequence.
    private ISequence m_TransientSequence;

    private IInstrumentMethod m_TransientEmergencyMethod;

    private IInstrumentMethod m_TransientSmartXBaseMethod;
    #endregion Fields

    #region Static fields

    private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentData)));

    private static IList<IAccessControlEntry> sm_ServerAccessControlList;

    private static IDataSource sm_ControllerVault;

    private static IFolder sm_InstrumentsHomeFolder;
    private static bool sm_ExecutingUnitTests = false;
    #endregion Static fields

    #region Constructors

    /// <summary>
    /// Create a new instance for a particular instrument.
    /// </summary>
    /// <param name="name">The Name of the instrument (which also serves as the id)</param>
    public InstrumentData(String name)
    {
      if (String.IsNullOrEmpty(name))
      {
        throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);
      }
      m_Name = name;
      m_GradientTimetable = new DeviceTimetables();
      m_LongTermCommands = new List<ILongTermCommand>();
    }
    #endregion Constructors

    #region Properties

    public String Name
    {
      get { return m_Name; }
      internal set
      {
        if (String.IsNullOrEmpty(value))
        {
          throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName, "value");
        }
        // Clearing the cached Url makes the next Url read rebuild it from the new name, so a
        // renamed instrument never reports its old address.
        m_Name = value;
        m_Url = null;
      }
    }

    public ChromIceUri Url
    {
      get 
      {
        // Built lazily from the local computer name and Name, then cached until Name changes.
        if (m_Url == null)
        {
          String host = MachineNameHelper.LocalComputerName;
          InstrumentUri instrumentUriForMe = new InstrumentUri(host, Name);
          m_Url = instrumentUriForMe.ApplicationUri;
        }
        return m_Url; 
      }
    }

    /// <summary>
    /// Return the Instrument with this name.
    /// </summary>
    /// <exception cref="InstrumentServerException">
    /// There is no instrument with the name.
    /// </exception>
    public InstrumentStatus Instrument
    {
      get
      {
        InstrumentStatus instrument;
        // In unit tests with no real-time kernel, a status object is built from the name instead
        // of asking the kernel.
        if (RealTimeKernelStatus.Instance == null && ExecutingUnitTests)
        {
          instrument = new InstrumentStatus(m_Name);
        }
        else
        {
          // A null result from the kernel lookup becomes an InstrumentServerException below, so
          // this property never returns null.
          instrument = RealTimeKernelStatus.Instance.GetInstrument(m_Name);
        }

        if (instrument == null)
        {
          String message = String.Format(CultureInfo.CurrentCulture,
            Properties.Resources.ErrorInstrumentNotPresentFormat, m_Name);
          throw new InstrumentServerException(message);
        }
        return instrument;
      }
    }


    /// <summary>
    /// Access Control List that is specific to this instrument.
    /// </summary>
    /// <value>
    /// If not specified, defaults to the Access Control List of the server.
    /// </value>
    public IList<IAccessControlEntry> AccessControlList
    {
      get
      {
        // A null or empty per-instrument list falls back to the server-wide list, so an empty list
        // here never means that no one has access.
        if (m_AccessControlList != null && m_AccessControlList.Count > 0)
        {
          return m_AccessControlList;
        }
        else
        {
          return sm_ServerAccessControlList; 
        }
      }

      internal set
      {
        // The reference is compared, not the contents. Only assigning a different list object
        // publishes an Online discovery update; editing the current list in place does not.
        if (value != m_AccessControlList)
        {
          m_AccessControlList = value;
          DiscoveryUpdater.Update(DiscoveryUpdater.Status.Online);
        }
      }
    }

    public QueueSettings QueueSettings
    {
      get 
      {
        // Created on first read so callers never get null. Assigning null makes the next read
        // create a fresh default.
        if (m_QueueSettings == null)
        {
          m_QueueSettings = new QueueSettings();
        }
        return m_QueueSettings; 
      }
      internal set { m_QueueSettings = value; }
    }

    /// <summary>
    /// The data that was given to us in out last call to GrantControl. Will be null if control is not being held.
    /// </summary>
    public LogonUserData ControllingUserData
    {
      get { return m_ControllingUserData; }
      internal set
      { 
        // The reference is compared. Only a different LogonUserData object triggers the discovery
        // update, including the change to or from null when control is released or granted.
        if (value != m_ControllingUserData)
        {
          m_ControllingUserData = value;
          DiscoveryUpdater.Update(DiscoveryUpdater.Status.Online);
        }
      }
    }

    public DeviceTimetables GradientTimetable
    {
      get { return m_GradientTimetable; }
    }


    public ChromIceUri LastStartedInstrumentMethodUrl
    {
      get{ return m_LastStartedInstrumentMethodUrl; }
      set { m_LastStartedInstrumentMethodUrl = value; }
    }

    public IInstrumentMethod LastStartedMethod
    {
      get { return m_LastStartedMethod; }
      set { m_LastStartedMethod = value; }
    }

    public ChromIceUri RemoteLocationOfLastStartedMethod
    {
      get { return m_RemoteLocationOfLastStartedMethod; }
      set { m_RemoteLocationOfLastStartedMethod = value; }
    }

    /// <summary>
    /// The LongTermCommands that are actually in use.  (These aren't every long
    /// running command, but rather only those instantiated with a particular extra
    /// bit of like-able functionality  e.g. Tracking)
    /// </summary>
    public IList<ILongTermCommand> LongTermCommands
    {
      get { return m_LongTermCommands; }
    }

    public ISequence TransientSequence
    {
      get { return m_TransientSequence; }
      set { m_TransientSequence = value; }
    }

    public IInstrumentMethod TransientEmergencyMethod
    {
      get { return m_TransientEmergencyMethod; }
      set { m_TransientEmergencyMethod = value; }
    }

    public IInstrumentMethod TransientSmartXBaseMethod
    {
      get { return m_TransientSmartXBaseMethod; }
      set { m_TransientSmartXBaseMethod = value; }
    }

    #endregion Properties

    #region Static Properties

    public static IList<IAccessControlEntry> ServerAccessControlList
    {
      get
      {
        return sm_ServerAccessControlList;
      }

      internal set
      {
        // The reference is compared, as for the per-instrument list. Instruments with no list of
        // their own also see this change.
        if (value != sm_ServerAccessControlList)
        {
          sm_ServerAccessControlList = value;
          DiscoveryUpdater.Update(DiscoveryUpdater.Status.Online);
        }
      }
    }

    private static IDataSource ControllerVault
    {
      get
      {
        // Resolved once and shared by all instruments. A null result is not cached, so it is
        // looked up again on every read until a vault is found.
        if (sm_ControllerVault == null)
        {
          sm_ControllerVault = InstrumentDataItemUtilities.ControllerVault();
        }

        return sm_ControllerVault;
      }
    }

    private static IFolder InstrumentsHomeFolder
    {
      get
      {
        // Created once and shared by all instruments; ClearStaticMembers forces it to be looked up
        // again.
        if (sm_InstrumentsHomeFolder == null)
        {
          sm_InstrumentsHomeFolder = InstrumentHomeFolder.GetCreatedAllInstrumentsHome();
        }

        return sm_InstrumentsHomeFolder;
      }
    }
    public static bool ExecutingUnitTests
    {
      get { return sm_ExecutingUnitTests; }
      set { sm_ExecutingUnitTests = value; }
    }
    #endregion Static Properties

    #region Methods
    /// <summary>
    /// Return the Url to the directory where we should put files related to this instrument that we
    /// schedule.
    /// </summary>
    /// <remarks>
    /// This method may throw an exception if the url cannot be computed.
    /// </remarks>
    public ChromIceUri SchedulerFolderUrl()
    {

      // Optimization for unit testing, where we don't really want to access a real vault.
      if (ExecutingUnitTests && ItemCache.Current == null)
      {
        // A fixed URL lets unit tests without an item cache run without touching any vault.
        return new ChromIceUri("chrom://C-My_Local_System/Controller_Vault");
      }

      ChromIceUri url;
      IDataSource vault;

      try
      {
        if (ControllerVault != null)
        {
          // Scheduled files go in a child of the controller vault URL named after this instrument.
          url = ControllerVault.Url.CreateChildUri(Name);
          vault = ControllerVault;
        }
        else if (ExecutingUnitTests && ItemCache.IsUnitTest)
        {
          // Provide a facility for unit testing only, here the InstrumentsHomeFolder 
          // allows accessMethods pointing to the local IDS.
          // ControllerVault points to the RTK vault, which can only be a Controller IDS 
          string subFolder = "_Scheduler_";
          // The unit-test layout is <instruments home>/<Name>/_Scheduler_, stored in the home
          // folder's own data source.
          ChromIceUri tempUrl = InstrumentsHomeFolder.Url.CreateChildUri(Name);
          url = tempUrl.CreateChildUri(subFolder);
          vault = InstrumentsHomeFolder.DataSource;
        }
        else
        {
          throw new InstrumentControllerSchedulerException(Properties.Resources.ErrorNoXVault);
        }
      }
      catch (Exception e)
      {
        // The error is logged only outside unit tests. The exception is always rethrown unchanged.
        if (!ItemCache.IsUnitTest)
        {
          //This catches ControllerVault exceptions
          sm_Log.Error(e.Message, e);
        }

        throw;
      }

      // The URL is computed even for an old vault, but a vault whose schema predates redirect info
      // is refused here.
      if (vault.PresentSchemaVersion < SchemaVersions.VersionWithRedirectInfo)
      {
        string message = String.Format(CultureInfo.CurrentCulture,
          Properties.Resources.ErrorVaultDoesNotSupportDownloadFormat, vault.Name);
        throw new InstrumentServerException(message);
      }

      return url;
    }

    /// <summary>
    /// The caller's thread-local logon data is swapped in only for the check and restored in
    /// finally, so another user's identity never stays on this thread, even when the check throws.
    /// </summary>
    public void CheckAccess(LogonUserData userData)
    {
      // Put the userData where it can be fetched by LogonData.CheckAccess
      LogonUserData localLogonUserData = LogonData.ThreadLocalLogonUserData;

      try
      {
        LogonData.ThreadLocalLogonUserData = userData;
        LogonData.CheckAccess(AccessControlList);
      }
      finally
      {
        LogonData.ThreadLocalLogonUserData = localLogonUserData;
      }
    }

    /// <summary>
    /// Same swap-and-restore as CheckAccess, for a single privilege against this instrument's
    /// effective access list.
    /// </summary>
    public void CheckPrivilege(LogonUserData userData, String privilegeId)
    {
      // Put the userData where it can be fetched by LogonData.CheckPrivilege
      LogonUserData localLogonUserData = LogonData.ThreadLocalLogonUserData;
      // The id is validated before the thread-local logon data is touched, so a bad id leaves it
      // unchanged.
      if (String.IsNullOrEmpty(privilegeId))
      {
        throw new StringArgumentNullOrEmptyException("privilegeId");
      }

      try
      {
        LogonData.ThreadLocalLogonUserData = userData;
        LogonData.CheckPrivilege(AccessControlList, privilegeId);
      }
      finally
      {
        LogonData.ThreadLocalLogonUserData = localLogonUserData;
      }
    }
    
    /// <summary>
    /// Checks the privilege of whoever holds control now, and throws when nobody holds control.
    /// </summary>
    public void CheckPrivilege(String privilegeId)
    {
      if (ControllingUserData == null)
      {
        throw new InvalidOperationException(Properties.Resources.ErrorNoInstrumentControl);
      }

      this.CheckPrivilege(ControllingUserData, privilegeId);
    }


    public void CheckUserHasControlAndPrivilege(LogonUserData userData, String privilegeId)
    {
      // Validate parameters. userData must not be null. privilegeId must not be null or empty.
      if (userData == null)
      {
        throw new ArgumentNullException("userData");
      }

      if (String.IsNullOrEmpty(privilegeId))
      {
        throw new StringArgumentNullOrEmptyException("privilegeId");
      }

      //Verify that the cached controlling user is the same user as the one that
      //is trying to modify the system.
      Guid clientUserId = userData.User.Id;
      // Control is matched by user Id, not by the LogonUserData object, so a different
      // LogonUserData for the same user passes.
      if ((ControllingUserData == null) ||
          (ControllingUserData.User.Id != clientUserId))
      {
        throw new ControlMissingException();
      }

      //Verify that the user has the privilege.
      CheckPrivilege(userData, privilegeId);
    }

    /// <summary>
    /// Return the Url of the last started instrument method, which serves as the base method
    /// for the given smart operation.
    /// </summary>
    public ChromIceUri SmartShutdownBaseMethodUrl(SmartXMethodType smartXType)
    {
      // The same URL is returned for every smartXType; the type is used only to name the operation
      // in the error message.
      ChromIceUri baseMethodUrl = LastStartedInstrumentMethodUrl;
      if (baseMethodUrl == null)
      {
        string smartXTypeName = SmartXServerUtilities.ShortOperationName(smartXType);
        string message = String.Format(CultureInfo.CurrentCulture,
          Properties.Resources.ErrorNoDirectShutdownMethodFormat, smartXTypeName);
        throw new InvalidOperationException(message);
      }
      return baseMethodUrl;
    }

    /// <summary>
    /// Add a long term command to the collection after beginning it.
    /// </summary>
    /// <remarks>
    /// Here for symmetry with Server.LongTermCommandCollection, but the API there
    /// had more convenience checking which we may not need.
    /// </remarks>
    /// <param name="command">Beginning this command.</param>
    public void BeginAndAdd(ILongTermCommand command)
    {
      // Delegate to the command to do its own job of beginning and waiting for
      // whatever is needed.
      command.Begin();

      // The command is added only after Begin returns. If Begin throws, the command is not tracked
      // and will not be disposed with this instrument.
      m_LongTermCommands.Add(command);
    }

    /// <summary>
    /// Search through the Transient sequence to see if it contains an InstrumentMethod
    /// with the specified Url.
    /// </summary>
    /// <returns>null if there is no transient sequence or no instrument method with
    /// that url in the sequence.
    /// </returns>
    public IInstrumentMethod GetTransientInjectionInstrumentMethod(ChromIceUri methodUrl)
    {
      if (methodUrl == null)
      {
        throw new ArgumentNullException("methodUrl");
      }

      IInstrumentMethod instrumentMethod;

      if ((TransientSequence == null) || (TransientSequence.InstrumentMethods == null))
      {
        instrumentMethod = null;
      }
      else
      {
        // The lookup is by item name, and the stored method must then have exactly this URL. A
        // method with the same name but a different URL gives null.
        string methodName = methodUrl.ItemName();
        TransientSequence.InstrumentMethods.TryGetValue(methodName, out instrumentMethod);

        // Is the one in the transient the same as the one we are looking for?
        if ((instrumentMethod != null) && (instrumentMethod.Url != methodUrl))
        {
          instrumentMethod = null;
        }
      }

      return instrumentMethod;
    }

    /// <summary>
    /// Place instrumentMethod into the TransientSequence.InstrumentMethods, replacing a
    /// matching method that might already be there.
    /// </summary>
    public void SetTransientInjectionInstrumentMethod(IInstrumentMethod transientMethod)
    {
      if (transientMethod == null)
      {
        throw new ArgumentNullException("transientMethod");
      }

      if (TransientSequence == null)
      {
        throw new InvalidOperationException(Properties.Resources.ErrorNoTransientSequence);
      }

      string transientMethodName = transientMethod.Name;
      
      // Removing by name first lets the new method take the place of any method already stored
      // under that name.
      TransientSequence.InstrumentMethods.Remove(transientMethodName);
      TransientSequence.InstrumentMethods.Add(transientMethod);

      // Every injection that names this method, ignoring case, is repointed to the new object, so
      // none keeps the replaced one.
      foreach (IInjection injection in TransientSequence.Injections)
      {
        if (transientMethodName.Equals((string)injection.InstrumentMethodName, StringComparison.OrdinalIgnoreCase))
        {
          injection.InstrumentMethod = transientMethod;
        }
      }
    }

    /// <summary>
    /// Come up with Transient Injection for url
    /// </summary>
    /// <param name="url">Must have same scheme and mount name that the instrument has, but we don't
    /// even check the instrument name in the url because by definition this method applies to this instrument.
    /// </param>
    /// <returns>null, if url doesn't point to a transient injection ( which might not exist
    /// or may not yet look the same as what the client has</returns>
    public IInjection GetTransientInjection(ChromIceUri url)
    {
      IInjection injection = null;

      if (url == null)
      {
        throw new ArgumentNullException("url");
      }

      if (TransientSequence != null)
      {
        string itemName = url.ItemName();

        // As for methods, the name finds the candidate and the full URL must also match.
        if (TransientSequence.Injections.TryGetValue(itemName, out injection))
        {
          // Is the one in the transient the same as the one we are looking for?
          if (injection.Url != url)
          {
            injection = null;
          }
        }
      }
      return injection;
    }

    /// <summary>
    /// Store the transient injection.
    /// </summary>
    /// <remarks>
    /// It is an error to call this method if there is no transient sequence.  Caller must take
    /// care to create one first.
    /// </remarks>
    /// <param name="index">Position where the transient injection should be inserted, or the
    /// position of the injection in the sequence being deleted</param>
    /// <param name="transientInjection">Injection to store or null to delete the injection
    /// in the transient sequence given by index</param>
    public void SetTransientInjection(int index, IInjection transientInjection)
    {
      // Validate Parameters.
      if (index < 0)
      {
        throw new ArgumentOutOfRangeException("index");
      }

      if (TransientSequence == null)
      {
        throw new InvalidOperationException(Properties.Resources.ErrorNoTransientSequence);
      }

      if (transientInjection != null)
      {
        // Add the transient injection at the given index.
        if (index < TransientSequence.Injections.Count)
        {
          TransientSequence.Injections.Insert(index, transientInjection);
        }
        else
        {
          TransientSequence.Injections.Add(transientInjection);
        }

        IInstrumentMethod transientMethod;
        // The new injection is bound to a method with its name that is already in the transient
        // sequence, if one exists; otherwise it is left unbound.
        if (!String.IsNullOrEmpty(transientInjection.InstrumentMethodName) &&
          TransientSequence.InstrumentMethods.TryGetValue(
            transientInjection.InstrumentMethodName, out transientMethod))
        {
          transientInjection.InstrumentMethod = transientMethod;
        }
      }
      else
      {
        // Deleting needs an existing position, unlike adding, which accepts any non-negative
        // index.
        if (index >= TransientSequence.Injections.Count)
        {
          throw new ArgumentOutOfRangeException("index");
        }

        // Get the injection at the index and ensure that it is not running.
        transientInjection = TransientSequence.Injections[index];
        // An injection with no status, or with an unset value, can be deleted. Only Running or
        // Preparing blocks deletion.
        if (transientInjection.Status != null)
        {
          if (transientInjection.Status.Value.HasValue)
          {
            InjectionStatus status = (InjectionStatus)(int)transientInjection.Status.Value.Value;
            if (status == InjectionStatus.Running || status == InjectionStatus.Preparing)
            {
              throw new InvalidOperationException(Properties.Resources.ErrorRunningInjectionCannotBeDeleted);
            }
          }
        }

        // Delete the transient injection from the sequence by removing it.
        TransientSequence.Injections.RemoveAt(index);
      }
    }
    /// <summary>
    /// For use in unit testing only, reset any static assumptions (e.g. that the instrument controller
    /// always uses the same IDS)
    /// </summary>
    internal static void ClearStaticMembers()
    {
      // The next access resolves the vault and the home folder again, and instruments fall back to
      // no server list until one is set.
      sm_ServerAccessControlList = null;
      sm_ControllerVault = null;
      sm_InstrumentsHomeFolder = null;
    }

    // IDisposable implementation
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Each tracked command is disposed, but the list itself is not emptied.
        foreach (ILongTermCommand longTermCommand in m_LongTermCommands)
        {
          longTermCommand.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion Methods
  }
}
