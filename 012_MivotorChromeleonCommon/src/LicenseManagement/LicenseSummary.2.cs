/*
 * Holds LicenseFlagSummary entries keyed by license id; they are serialized as a list through
 * LicenseFlags and looked up through the indexer. A null store and an empty store are kept apart:
 * assigning null gives back null, while assigning an empty collection gives back an empty one.
 */
using System.Collections.Generic;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  [CmDataContract]
  public class LicenseSummary
  {
    #region Private Fields

    private Dictionary<string, LicenseFlagSummary> m_LicenseFlagDictionary;

    #endregion

    #region Public Constructors

    public LicenseSummary()
    {
    }

    #endregion  Public Constructors    

    #region Public Properties

    [CmDataMember(
      SerializationType = typeof(List<LicenseFlagSummary>),
      KnownType = typeof(LicenseFlagSummary))]
    public IEnumerable<LicenseFlagSummary> LicenseFlags
    {
      get
      {
        if (m_LicenseFlagDictionary == null)
        {
          return null;
        }
        return m_LicenseFlagDictionary.Values;
      }
      // Replaces the whole store; when two entries share a LicenseId, the later one wins.
      set
      {
        if (value == null)
        {
          m_LicenseFlagDictionary = null;
        }
        else
        {
          m_LicenseFlagDictionary = new Dictionary<string, LicenseFlagSummary>();
          foreach (var summary in value)
          {
            m_LicenseFlagDictionary[summary.LicenseId] = summary;
          }          
        }
      }
    }

    /// <summary>
    /// Returns null both when no store exists and when the id is missing.
    /// </summary>
    public LicenseFlagSummary this[string licenseId]
    {
      get
      {
        if (m_LicenseFlagDictionary == null)
        {
          return null;
        }
        if (!m_LicenseFlagDictionary.ContainsKey(licenseId))
        {
          return null;
        }
        return m_LicenseFlagDictionary[licenseId];
      }
      // Setting null removes the key, or does nothing when there is no store. Any other value
      // creates the store if needed and is stored under the given key, which need not equal the
      // value's own LicenseId.
      set
      {
        if (m_LicenseFlagDictionary == null)
        {
          if (value == null)
            return;

          m_LicenseFlagDictionary = new Dictionary<string, LicenseFlagSummary>();
        }

        if (value == null)
        {
          if (m_LicenseFlagDictionary.ContainsKey(licenseId))
          {
            m_LicenseFlagDictionary.Remove(licenseId);
          }
        }
        else
        {
          m_LicenseFlagDictionary[licenseId] = value;
        }
      }
    }

    #endregion  Public Properties
  }
}
