namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using Mivotor.Common.Serialization;

  /// <summary>
  /// Represents a filter that can be used to specify which detected licensed objects to report.
  /// This can be restricted to specific users, specific computers and/or specific processes.
  /// </summary>
  [CmDataContract (KnownTypes = "GetKnownTypes" )]
  public class LicenseUserFilter
  {
    /// <summary>
    /// Instantiates a new LicenseUserFilter.
    /// </summary>
    public LicenseUserFilter()
    {
      // All four type flags are on and no fixed IDs, computer names or process ID are set, so the
      // filter accepts every consumer.
      m_FixIds = null;
      m_ChromeleonUser = true;
      m_ChromeleonClientStation = true;
      m_WindowsUser = true;
      m_ChromeleonInstrumentController = true;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="computerName"> The computer name to create the LicenseUserFilter from. </param>
    public LicenseUserFilter(string computerName)
    {
      m_FixIds = null;
      m_ChromeleonUser = true;
      m_ChromeleonClientStation = true;
      m_WindowsUser = true;
      m_ChromeleonInstrumentController = true;

      // A null name still leaves an empty list, so no computer name matches and the Accepts
      // overloads that check computer names always return false.
      m_ComputerNames = new List<string>();
      if (computerName != null)
        m_ComputerNames.Add(computerName);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="computerNames"> The computer names to create the LicenseUserFilter from. </param>
    public LicenseUserFilter (IEnumerable<string> computerNames)
    {
      m_FixIds = null;
      m_ChromeleonUser = true;
      m_ChromeleonClientStation = true;
      m_WindowsUser = true;
      m_ChromeleonInstrumentController = true;

      // Null leaves m_ComputerNames null, which turns computer-name filtering off; an empty
      // sequence instead matches no computer. The names are copied, so later changes to the source
      // don't reach the filter.
      if (computerNames != null)
        m_ComputerNames = new List<string>(computerNames);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="processId"> The process id containing the license object holding the root component </param>
    public LicenseUserFilter(int processId)
    {
      m_FixIds = null;
      m_ChromeleonUser = true;
      m_ChromeleonClientStation = true;
      m_WindowsUser = true;
      m_ChromeleonInstrumentController = true;

      // Only the process ID is restricted; the Accepts overloads without a processId argument
      // ignore it.
      m_ComputerNames = null;
      m_ProcessId = processId;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="userList"> An IEnumerable of LicenseUserIdentifications. </param>
    public LicenseUserFilter(IEnumerable<LicenseUserIdentification> userList)    // Infos ONLY for users in the List; ATTENTION: Non-Type-2-Users will not be included!
    {
      // Rejecting null here also makes every flag-plus-list constructor chained to this one throw
      // ArgumentNullException for a null list. An empty list gives an empty fixed-ID set.
      if (userList == null)
        throw new ArgumentNullException("userList");

      // Used as a set: values are always 1, and keys go through LicenseUserIdentification.Equals
      // and GetHashCode, so duplicates such as one Windows user name in two casings collapse into
      // one entry.
      m_FixIds = new Dictionary<LicenseUserIdentification, int>();
      if (userList != null)
      {
        foreach (LicenseUserIdentification u in userList)
          m_FixIds[u] = 1;
      }

      // With every type flag off, MatchUser accepts only listed identities of the four known
      // types; identities of type None or any other type still pass through its default branch.
      m_ChromeleonUser = false;
      m_ChromeleonClientStation = false;
      m_WindowsUser = false;
      m_ChromeleonInstrumentController = false;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="user"> A LicenseUserIdentifications. </param>
    public LicenseUserFilter(LicenseUserIdentification user)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      m_FixIds = new Dictionary<LicenseUserIdentification, int>();
      m_FixIds[user] = 1;

      m_ChromeleonUser = false;
      m_ChromeleonClientStation = false;
      m_WindowsUser = false;
      m_ChromeleonInstrumentController = false;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="user"> A LicenseUserIdentifications. </param>
    /// <param name="processId"> An Id of a certain process. </param>
    public LicenseUserFilter(LicenseUserIdentification user, int processId)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      m_FixIds = new Dictionary<LicenseUserIdentification, int>();
      m_FixIds[user] = 1;

      m_ProcessId = processId;

      // The flag for the user's own type is switched on, so every consumer of that type passes
      // MatchUser, not only this one. The other three known types are rejected, because the single
      // fixed entry never equals an identity of a different type.
      m_ChromeleonUser = (user.Type == LicenseUserIdentificationType.ChromeleonUser);
      m_ChromeleonClientStation = (user.Type == LicenseUserIdentificationType.ChromeleonClientStation);
      m_WindowsUser = (user.Type == LicenseUserIdentificationType.WindowsUser);
      m_ChromeleonInstrumentController = (user.Type == LicenseUserIdentificationType.ChromeleonInstrumentController);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="type1"> A LicenseUserIdentificationType. </param>
    public LicenseUserFilter(LicenseUserIdentificationType type1)       // Infos for specified types only; e.g Type2-Only
    {
      m_FixIds = null;
      // Only the given type passes; for example ChromeleonClientStation gives false, true, false,
      // false for the four flags. Passing None switches all four off.
      m_ChromeleonUser = (type1 == LicenseUserIdentificationType.ChromeleonUser);
      m_ChromeleonClientStation = (type1 == LicenseUserIdentificationType.ChromeleonClientStation);
      m_WindowsUser = (type1 == LicenseUserIdentificationType.WindowsUser);
      m_ChromeleonInstrumentController = (type1 == LicenseUserIdentificationType.ChromeleonInstrumentController);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="type1"> A LicenseUserIdentificationType. </param>
    /// <param name="type2"> A second LicenseUserIdentificationType. </param>
    public LicenseUserFilter (LicenseUserIdentificationType type1, LicenseUserIdentificationType type2)
    {
      m_FixIds = null;
      // Union of both types; passing the same type twice gives the same filter as the single-type
      // constructor.
      m_ChromeleonUser = (type1 == LicenseUserIdentificationType.ChromeleonUser || type2 == LicenseUserIdentificationType.ChromeleonUser);
      m_ChromeleonClientStation = (type1 == LicenseUserIdentificationType.ChromeleonClientStation ||  type2 == LicenseUserIdentificationType.ChromeleonClientStation);
      m_WindowsUser = (type1 == LicenseUserIdentificationType.WindowsUser || type2 == LicenseUserIdentificationType.WindowsUser);
      m_ChromeleonInstrumentController = (type1 == LicenseUserIdentificationType.ChromeleonInstrumentController || type2 == LicenseUserIdentificationType.ChromeleonInstrumentController);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="chromeleonUser"> Whether or not the list contains the Chromeleon user. </param>
    /// <param name="chromeleonClientStation"> Determines whether or not the list contains the Chromeleon client station. </param>
    /// <param name="windowsUser"> Whether or not the list contains the Windows user. </param>
    /// <param name="chromeleonInstrumentController"> Whether or not the list contains the Chromeleon instrument controller. </param>
    public LicenseUserFilter(bool chromeleonUser, bool chromeleonClientStation,
      bool windowsUser, bool chromeleonInstrumentController)
    {
      m_FixIds = null;
      m_ChromeleonUser = chromeleonUser;
      m_ChromeleonClientStation = chromeleonClientStation;
      m_WindowsUser = windowsUser;
      m_ChromeleonInstrumentController = chromeleonInstrumentController;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="chromeleonUser"> Whether or not the list contains the Chromeleon user. </param>
    /// <param name="chromeleonClientStation"> Whether or not the list contains the Chromeleon client station. </param>
    /// <param name="windowsUser"> Whether or not the list contains the Windows user. </param>
    /// <param name="chromeleonInstrumentController"> Whether or not the list contains the Chromeleon instrument controller. </param>
    /// <param name="userList"> An IEnumerable of LicenseUserIdentifications. </param>
    public LicenseUserFilter(bool chromeleonUser, bool chromeleonClientStation,
      bool windowsUser, bool chromeleonInstrumentController, IEnumerable<LicenseUserIdentification> userList)
      : this (userList)
    {
      // These flags replace the all-false flags set by the chained constructor. A listed identity
      // still matches when its type flag is off.
      m_ChromeleonUser = chromeleonUser;
      m_ChromeleonClientStation = chromeleonClientStation;
      m_WindowsUser = windowsUser;
      m_ChromeleonInstrumentController = chromeleonInstrumentController;
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="chromeleonUser"> Whether or not the list contains the Chromeleon user. </param>
    /// <param name="chromeleonClientStation"> Whether or not the list contains the Chromeleon client station. </param>
    /// <param name="windowsUser"> Whether or not the list contains the Windows user. </param>
    /// <param name="chromeleonInstrumentController"> Whether or not the list contains the Chromeleon instrument controller. </param>
    /// <param name="userList"> An IEnumerable of LicenseUserIdentifications. </param>
    /// <param name="computerNames"> The computer name to create the LicenseUserFilter from. </param>
    public LicenseUserFilter(bool chromeleonUser, bool chromeleonClientStation,
      bool windowsUser, bool chromeleonInstrumentController, IEnumerable<LicenseUserIdentification> userList, IEnumerable<string> computerNames)
      : this(userList)
    {
      m_ChromeleonUser = chromeleonUser;
      m_ChromeleonClientStation = chromeleonClientStation;
      m_WindowsUser = windowsUser;
      m_ChromeleonInstrumentController = chromeleonInstrumentController;

      if (computerNames != null)
        m_ComputerNames = new List<string>(computerNames);
    }

    /// <summary>
    /// Instantiates a new LicenseUserFilter object.
    /// </summary>
    /// <param name="chromeleonUser"> Whether or not the list contains the Chromeleon user. </param>
    /// <param name="chromeleonClientStation"> Whether or not the list contains the Chromeleon client station. </param>
    /// <param name="windowsUser"> Whether or not the list contains the Windows user. </param>
    /// <param name="chromeleonInstrumentController"> Whether or not the list contains the Chromeleon instrument controller. </param>
    /// <param name="userList"> An IEnumerable of LicenseUserIdentifications. </param>
    /// <param name="computerNames"> The computer name to create the LicenseUserFilter from. </param>
    /// <param name="processId"> The process id containing the license object holding the root component </param>
    public LicenseUserFilter(bool chromeleonUser, bool chromeleonClientStation,
      bool windowsUser, bool chromeleonInstrumentController, IEnumerable<LicenseUserIdentification> userList,
       IEnumerable<string> computerNames, int? processId)
      : this(userList)
    {
      m_ChromeleonUser = chromeleonUser;
      m_ChromeleonClientStation = chromeleonClientStation;
      m_WindowsUser = windowsUser;
      m_ChromeleonInstrumentController = chromeleonInstrumentController;

      if (computerNames != null)
        m_ComputerNames = new List<string>(computerNames);

      // Null leaves process filtering off.
      m_ProcessId = processId;
    }

    /// <summary>
    /// The filter's user identification.
    /// </summary>
    public IEnumerable<LicenseUserIdentification> FixIds
    {
      get 
      {
        // Returns the dictionary's key collection, or null when the filter was built without a
        // user list; an empty list gives an empty collection, not null.
        return m_FixIds == null ? null : m_FixIds.Keys;
      }
    }

    /// <summary>
    /// Describes wether or not the filter accepts the Chromeleon user.
    /// </summary>
    public bool ChromeleonUser
    {
      get {return m_ChromeleonUser; }
    }

    /// <summary>
    /// Describes wether or not the filter accepts the Chromeleon client station.
    /// </summary>
    public bool ChromeleonClientStation
    {
      get {return m_ChromeleonClientStation; }
    }

    /// <summary>
    /// Describes wether or not the filter accepts the Windows user.
    /// </summary>
    public bool WindowsUser
    {
      get {return m_WindowsUser; }
    }

    /// <summary>
    /// Describes wether or not the filter accepts the Chromeleon instrument controller.
    /// </summary>
    public bool ChromeleonInstrumentController
    {
      get {return m_ChromeleonInstrumentController; }
    }

    /// <summary>
    /// Gets a list of computer names under which the licensed object was created.
    /// </summary>
    public IEnumerable<string> ComputerNames
    {
      // Null means no computer filtering; an empty sequence matches no computer.
      get {return m_ComputerNames; }
    }

    /// <summary>
    /// Gets or sets the process id under which the licensed object was created.
    /// </summary>
    public int? ProcessId
    {
      get { return m_ProcessId; }
      // Unlike the other settings, the process ID can be changed after construction.
      set { m_ProcessId = value;  }
    }

    /// <summary>
    /// Determines if the filter can accept configurations that have no session logon
    /// </summary>
    public bool MayAccepptSessionLessConfigurations
    {
      // True only when neither a computer-name list, even an empty one, nor a process ID is set.
      get { return m_ComputerNames == null && !m_ProcessId.HasValue;  }
    }

    // this optimises the data contract
   [CmDataMember(MemberName = "FixIds")]
    private readonly Dictionary<LicenseUserIdentification, int> m_FixIds = null;

    [CmDataMember(MemberName = "ChromeleonUser")]
    private readonly bool m_ChromeleonUser;

    [CmDataMember(MemberName = "ChromeleonClientStation")]
    private readonly bool m_ChromeleonClientStation;

    [CmDataMember(MemberName = "WindowsUser")]
    private readonly bool m_WindowsUser;

    [CmDataMember(MemberName = "ChromeleonInstrumentController")]
    private readonly bool m_ChromeleonInstrumentController;

    [CmDataMember(MemberName = "ComputerNames")]
    private readonly List<string> m_ComputerNames;

    [CmDataMember(MemberName = "ProcessId")]
    private int? m_ProcessId = null;

    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// Named by string in the CmDataContract attribute on this class, so a rename must change that
    /// string too.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes ()
    {
      // Built on first use and reused afterwards.
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>() {typeof (LicenseUserIdentification)};
      }

      return s_KnownTypeList;
    }

    private bool MatchUser(LicenseUserIdentification user)
    {
      if (user == null)
        return false;

      // Type flags are checked first. The fixed-ID set is consulted only when the flag for the
      // identity's type is off, so it can widen what a filter accepts but never narrow it.
      switch (user.Type)
      {
      case LicenseUserIdentificationType.ChromeleonUser:
        if (m_ChromeleonUser)
          return true;
        break;

      case LicenseUserIdentificationType.ChromeleonClientStation:
        if (m_ChromeleonClientStation)
          return true;
        break;

      case LicenseUserIdentificationType.WindowsUser:
        if (m_WindowsUser)
          return true;
        break;

      case LicenseUserIdentificationType.ChromeleonInstrumentController:
        if (m_ChromeleonInstrumentController)
          return true;
        break;
      // None and any type beyond the four known ones are always accepted, whatever the flags and
      // fixed IDs.
      default:
        return true;
      }

      if (m_FixIds != null && m_FixIds.ContainsKey(user))
        return true;

      return false;
    }

    private bool MatchComputerName (string computerName)
    {
      if (m_ComputerNames == null)      // no filtering on computer name
        return true;

      // Only reached when a list is set; a missing computer name then never matches.
      if (computerName == null)         // no match on given additional info 'computer name'
        return false;

      foreach (string name in m_ComputerNames)
      {
        // Case-insensitive and culture-invariant: "LAB-PC1" matches "lab-pc1".
        if (string.Compare(computerName, name, true, CultureInfo.InvariantCulture) == 0)
          return true;
      }

      return false;
    }

    private bool MatchProcessId(int processId)
    {
      // When no process ID is set, every process matches.
      if (!m_ProcessId.HasValue)
        return true;

      return m_ProcessId.Value == processId;
    }

    /// <summary>
    /// Returns whether the filter accepts the given LicenseUserIdentification user.
    /// </summary>
    /// <exception cref="ArgumentNullException"> Thrown if parameter <i>user</i> is <c>null</c></exception>
    public bool Accepts(LicenseUserIdentification user)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      // Only type flags and fixed IDs are applied here; computer names and process ID are ignored.
      if (!MatchUser (user))
        return false;

      return true;
    }

    /// <summary>
    /// Returns whether the filter accepts the given LicenseUserIdentification user and ComputerName combination.
    /// </summary>
    /// <exception cref="ArgumentNullException"> Thrown if parameter <i>user</i> is <c>null</c></exception>
    public bool Accepts(LicenseUserIdentification user, string computerName)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      if (!MatchUser(user))
        return false;

      if (!MatchComputerName(computerName))
        return false;

      return true;
    }

    /// <summary>
    /// Returns whether the filter accepts the given LicenseUserIdentification user and ComputerName, ProcessId combination.
    /// </summary>
    /// <exception cref="ArgumentNullException"> Thrown if parameter <i>user</i> is <c>null</c></exception>
    public bool Accepts(LicenseUserIdentification user, string computerName, int processId)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      if (!MatchUser(user))
        return false;

      if (!MatchComputerName(computerName))
        return false;

      if (!MatchProcessId(processId))
        return false;

      return true;
    }

    /// <summary>
    /// Returns whether the filter accepts the given LicenseUserIdentification user and processId combination.
    /// </summary>
    /// <exception cref="ArgumentNullException"> Thrown if parameter <i>user</i> is <c>null</c></exception>
    public bool Accepts(LicenseUserIdentification user, int processId)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      if (!MatchUser(user))
        return false;

      // Computer names are not checked in this overload, even when the filter has some.
      if (!MatchProcessId(processId))
        return false;

      return true;
    }
  }
}
