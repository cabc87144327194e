using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;

#pragma warning disable 1591
// Suppresses the warning about missing XML doc comment 

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  /// <summary>
  /// Result of a user profile request. Profiles travel in two ways: as protobuf members, and as
  /// chunked strings through ICmSerializable.
  /// </summary>
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class GetUserProfilesResult : CmUserResultBase, Mivotor.Common.Serialization.ICmSerializable
  {
    /// <summary>
    /// Constructor must be public since we need it for deserializing this object.
    /// </summary>
    public GetUserProfilesResult()
    {
    }


    /// <summary>
    /// The setter copies the given sequence into a new list, so later changes to the caller's
    /// collection do not reach this result. Null stays null.
    /// </summary>
    public IEnumerable<UserProfileInfo> ProfileInfo
    {
      get { return m_ProfileInfo; }
      set
      {
        if (value == null)
        {
          m_ProfileInfo = null;
        }
        else
        {
          m_ProfileInfo = new List<UserProfileInfo>(value);
        }
      }
    }

    /// <summary>
    /// The getter creates an empty dictionary on first read, so callers may add entries directly.
    /// Assigning null clears it, and the next read creates a new empty one.
    /// </summary>
    public IDictionary<UserProfileId, UserProfile> Profiles
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024")]
      get
      {
        if (m_Profiles == null)
        {
          m_Profiles = new Dictionary<UserProfileId, UserProfile>();
        }
        return m_Profiles;
      }
      set
      {
        if (value == null)
        {
          m_Profiles = null;
        }
        else
        {
          m_Profiles = new Dictionary<UserProfileId, UserProfile>(value);
        }
      }
    }

    /// <summary>
    /// Ids of requested profiles that are not in Profiles. Like ProfileInfo, it is copied on set
    /// and may be null.
    /// </summary>
    public IEnumerable<UserProfileId> NotDeliveredProfiles
    {
      get { return m_NotDeliveredProfiles; }
      set
      {
        if (value == null)
        {
          m_NotDeliveredProfiles = null;
        }
        else
        {
          m_NotDeliveredProfiles = new List<UserProfileId>(value);
        }
      }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "ProfileInfo", KnownType = typeof (UserProfileInfo))]
    [ProtoMember(1, OverwriteList = true)] private List<UserProfileInfo> m_ProfileInfo;

    [ProtoMember(2, OverwriteList = true)] private List<UserProfileId> m_NotDeliveredProfiles = null;


    [ProtoMember(3, OverwriteList = true)]
    private Dictionary<UserProfileId, UserProfile> m_Profiles;

    /// <summary>
    /// Retrieves the user profile of the specified main user.
    /// </summary>
    /// <param name="profileId"> the id of the user profile to retrieve</param>
    /// <returns>the user profile or null if the specified user profile id has not been requested via
    /// <see cref="ICmUserManagementRemodelling.GetUserProfiles"/> or if there is no such user profile
    /// <exception cref="ArgumentNullException">if <paramref name="profileId"/> is <c>null</c></exception>
    /// </returns>
    public UserProfile GetUserProfileOf(UserProfileId profileId)
    {
      // A null id is rejected before the lookup, because Dictionary would throw on a null key
      // anyway.
      if (profileId == null)
        throw new ArgumentNullException("profileId");

      // A missing dictionary and an unknown id both give null rather than an exception.
      if (m_Profiles == null)
        return null;
      if (!m_Profiles.ContainsKey(profileId))
        return null;

      return m_Profiles[profileId];
    }

    #region Implementation of ICmSerializable

    /// <summary>
    /// Rebuilds the profiles from the chunk list written by WriteTo. An empty string ends one
    /// profile, and the non-empty strings before it are joined back together.
    /// </summary>
    public void ReadFrom(Mivotor.Common.Serialization.ICmSerializationSource source)
    {
      // This clears the current collection.
      m_Profiles = null;

      var strList = new List<string>();
      // If nothing is read under "Profiles", m_Profiles stays null after the reset above.
      strList = source.ReadObject("Profiles", strList, false);

      if (strList != null)
      {
        m_Profiles = new Dictionary<UserProfileId, UserProfile>();
        var sb = new System.Text.StringBuilder();
        foreach (var buf in strList)
        {
          // This is the delimiter: the collected chunks form one complete profile string. Chunks
          // after the last delimiter are never parsed.
          if (string.IsNullOrEmpty(buf))
          {
            var profile = new UserProfile();
            profile.ReadFromString(sb.ToString());
            // Entries are keyed by the Owner read from the profile text, not by the key they had
            // when written. If two profiles have the same owner, the later one wins.
            m_Profiles[profile.Owner] = profile;
            sb = new System.Text.StringBuilder();
          }
          else
          {
            sb.Append(buf);
          }
        }
      }
    }

    /// <summary>
    /// Writes each profile as chunks of at most 4000 characters, followed by an empty string. For
    /// example, a 9000-character profile becomes 4000, 4000, 1000, and then "".
    /// </summary>
    public void WriteTo(Mivotor.Common.Serialization.ICmSerializationTarget target)
    {
      // An empty or null dictionary writes nothing at all, so ReadFrom then leaves Profiles null.
      if (m_Profiles != null && m_Profiles.Count > 0)
      {
        const int MaxChunkLength = 4000;
        var list = new List<string>();

        foreach (var profileKeyPair in m_Profiles)
        {
          // Note that multiple profiles are written to one big message,
          // One profile must not be split into multiple messages.
          var profile = profileKeyPair.Value.WriteToString();
          // A profile that serializes to an empty string adds no chunks, only the delimiter. On
          // read-back it is parsed from an empty string.
          while (!string.IsNullOrEmpty(profile))
          {
            if (profile.Length <= MaxChunkLength)
            {
              list.Add(profile);
              profile = null;
            }
            else
            {
              list.Add(profile.Substring(0, MaxChunkLength));
              profile = profile.Substring(MaxChunkLength);
            }
          }
          // Chunks can never be empty, so an empty string is a safe marker for the end of a
          // profile.
          list.Add(string.Empty); // This is the delimiter between multiple profiles
        }
        target.WriteObject("Profiles", list);
      }
    }

    #endregion Implementation of ICmSerializable
  }
}
