/*
 * Maps license ids to counts in a single lazily created dictionary, which is also the only member
 * serialized for ProtoBuf and the CmData contract. Within this class, entries are added, changed
 * or removed only through the indexer, which drops ids set to zero and raises PropertyChanged only
 * on a real change; the constructors and the Licenses setter fill the map through it. A null
 * dictionary means no entries, and the readers treat it as empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Mivotor.Common.Serialization;
using ProtoBuf;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  /// <summary>
  ///   Used to transport additional license flag information.
  /// </summary>
  [ProtoContract]
  [CmDataContract]
  public class LicenseFlagAssignments : INotifyPropertyChanged
  {
    [ProtoMember(1)]
    [CmDataMember(MemberName = "Licenses")]
    private Dictionary<string, int> m_LicenseDict;

    #region Constructors

    public LicenseFlagAssignments()
    {
    }

    public LicenseFlagAssignments(IFeatureSet featureSet)
    {
      foreach (var id in featureSet.LicenseIds)
      {
        this[id] = featureSet[id];
      }
    }

    public LicenseFlagAssignments(IEnumerable<LicenseFlagAssignment> licenses)
    {
      if (licenses != null)
      {
        Licenses = licenses;
      }
    }

    public LicenseFlagAssignments(IEnumerable<string> licenseIds)
    {
      if (licenseIds != null)
      {
        var licenseAssignments = new List<LicenseFlagAssignment>();
        foreach (string licenseId in licenseIds)
        {
          licenseAssignments.Add(new LicenseFlagAssignment(licenseId, 1));
        }

        Licenses = licenseAssignments;
      }
    }

    /// <summary>
    /// Licenses returns fresh objects built from other's map, so the new instance owns a separate
    /// dictionary and later edits to other do not reach it.
    /// </summary>
    public LicenseFlagAssignments(LicenseFlagAssignments other)
    {
      if (other != null)
      {
        Licenses = other.Licenses;
      }
    }

    /// <summary>
    /// Starts from a copy of other1 and adds other2's counts id by id, relying on the indexer
    /// returning 0 for missing ids: {A:2} combined with {A:1, B:3} gives {A:3, B:3}, and a sum of
    /// zero removes the id.
    /// </summary>
    public LicenseFlagAssignments(LicenseFlagAssignments other1, LicenseFlagAssignments other2)
    {
      if (other1 != null)
      {
        Licenses = other1.Licenses;
      }
      if (other2 != null)
      {
        foreach (var licenseId in other2.LicenseIds)
        {
          this[licenseId] += other2[licenseId];
        }
      }
    }

    public LicenseFlagAssignments(params LicenseFlagAssignment[] licenses)
    {
      if (licenses != null)
      {
        Licenses = licenses;
      }
    }

    /// <summary>
    /// Each string is an id, optionally followed by a comma and a count: A,3 gives A = 3, B gives B
    /// = 1, and C,0 or a negative count is skipped; a later entry for the same id overwrites the
    /// earlier one, and a non-numeric count throws FormatException.
    /// </summary>
    public LicenseFlagAssignments(params string[] licenseIds)
    {
      if (licenseIds != null)
      {
        m_LicenseDict = null;
        foreach (var licenseIdAndCount in licenseIds)
        {
          var split = licenseIdAndCount.Split(',');
          string licenseId = split[0];
          var licenseCount = 1;
          if (split.Length > 1)
          {
            licenseCount = int.Parse(split[1], CultureInfo.InvariantCulture);
          }

          if (licenseCount > 0)
          {
            this[licenseId] = licenseCount;
          }
        }
      }
    }

    #endregion Constructors

    public IEnumerable<string> LicenseIds
    {
      get
      {
        // Creates the empty dictionary on first read so a live key view can be returned; that view
        // reflects later changes, and changing this instance while enumerating it throws.
        if (m_LicenseDict == null)
          m_LicenseDict = new Dictionary<string, int>();
        return m_LicenseDict.Keys;
      }
    }

    /// <summary>
    /// Returns the license assignments
    /// </summary>
    public IEnumerable<LicenseFlagAssignment> Licenses
    {
      // Each read builds a new list of new LicenseFlagAssignment objects, so editing them does not
      // change this map.
      get
      {
        var licenses = new List<LicenseFlagAssignment>();

        if (m_LicenseDict != null)
        {
          LicenseFlagAssignment licenseFlagAssignment;
          foreach (var kvp in m_LicenseDict)
          {
            licenseFlagAssignment = new LicenseFlagAssignment(kvp.Key, kvp.Value);
            licenses.Add(licenseFlagAssignment);
          }
        }

        return licenses;
      }
      // Replaces the whole map: later duplicates overwrite earlier ones, entries with count 0 are
      // dropped by the indexer, and a null value throws NullReferenceException from the foreach.
      set
      {
        m_LicenseDict = null;
        foreach (var licenseFlagAssignment in value)
        {
          this[licenseFlagAssignment.LicenseId] = licenseFlagAssignment.LicenseCount;
        }
        OnPropertyChanged();
      }
    }

    public int LicenseIdCount
    {
      get
      {
        if (m_LicenseDict == null)
          return 0;
        else
          return m_LicenseDict.Count;
      }
    }

    /// <summary>
    /// Reading an unknown id, or any id while the map is null, gives 0 rather than throwing; keys
    /// use the dictionary's default case-sensitive comparison.
    /// </summary>
    public int this[string id]
    {
      get
      {
        int value = 0;
        if (m_LicenseDict != null)
        {
          if (m_LicenseDict.ContainsKey(id))
          {
            value = m_LicenseDict[id];
          }
        }
        return value;
      }
      set
      {
        // Zero means removal, so the map never holds a zero written through this setter and no
        // dictionary is created just to remove.
        if (value == 0)
        {
          if (m_LicenseDict == null)
            return;

          if (m_LicenseDict.Remove(id))
          {
            OnPropertyChanged();
          }
        }
        else
        {
          if (m_LicenseDict == null)
          {
            m_LicenseDict = new Dictionary<string, int>();
          }

          var propertyChanged = false;
          int curValue;
          if (m_LicenseDict.TryGetValue(id, out curValue))
          {
            if (curValue != value)
            {
              propertyChanged = true;
            }
          }
          else
          {
            propertyChanged = true;
          }

          m_LicenseDict[id] = value;

          if (propertyChanged)
          {
            OnPropertyChanged();
          }
        }
      }
    }

    /// <summary>
    /// Two instances without entries are equal whether their maps are null or empty; otherwise the
    /// id counts must match and every id on either side must have the same count on the other.
    /// </summary>
    public override bool Equals(object obj)
    {
      var other = obj as LicenseFlagAssignments;
      if (other == null)
      {
        return false;
      }

      if (other.LicenseIdCount != LicenseIdCount)
      {
        return false;
      }
      if (LicenseIdCount == 0)
      {
        return true;
      }

      foreach (var kvp in m_LicenseDict)
      {
        if (other[kvp.Key] != this[kvp.Key])
        {
          return false;
        }
      }

      foreach (var kvp in other.m_LicenseDict)
      {
        if (other[kvp.Key] != this[kvp.Key])
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// XOR of key hashes and counts does not depend on enumeration order, so maps with the same
    /// entries give the same hash regardless of insertion order.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 0;
      if (m_LicenseDict != null)
      {
        foreach (var kvp in m_LicenseDict)
        {
          if (kvp.Value != 0)
          {
            hash = hash ^ kvp.Key.GetHashCode();
            hash = hash ^ kvp.Value;
          }
        }
      }

      return hash;
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public override string ToString()
    {
      if (m_LicenseDict == null)
        return string.Empty;
      // A map {A:2, B:1} renders as A: 2,B: 1 in enumeration order.
      return string.Join(",", m_LicenseDict.Select(kvp => string.Format("{0}: {1}", kvp.Key, kvp.Value)).ToArray());
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
