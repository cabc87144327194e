/*
 * Serializable CM6 history entry: operator, operation, object, comment, time, version and a list
 * of details are stored through CmDataMember fields. After deserialization, ReadFrom only marks
 * the detail links dirty. The next Details read then points each Cm6HistoryDetail back to this
 * entry, which Cm6HistoryDetail.Number depends on. The DataItem link is not serialized.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  [CmDataContract]
  public class Cm6HistoryEntry : ICm6HistoryEntry, ICmSerializable
  {
    /// <summary>
    /// Shared empty sequence returned for every entry that has no details.
    /// </summary>
    private static IEnumerable<ICm6HistoryDetail> s_NoDetails;
    private bool m_DetailLinksDirty = false;

    [CmDataMember(MemberName = "Operator")]
    private string m_Operator;

    [CmDataMember(MemberName = "Operation")]
    private string m_OperationId;

    [CmDataMember(MemberName = "Object")]
    private string m_Object;

    [CmDataMember(MemberName = "Comment")]
    private string m_Comment;

    [CmDataMember(MemberName = "Details", KnownType = typeof(Cm6HistoryDetail))]
    private List<ICm6HistoryDetail> m_Details;

    [CmDataMember(MemberName = "Time")]
    private DateTime m_Time;

    [CmDataMember(MemberName = "Version")]
    private int m_Version;

    private IDataItem m_DataItem;

    public Cm6HistoryEntry()
    {
    }

    public DateTime Time
    {
      get { return m_Time; }
      set { m_Time = value; }
    }

    public int Version
    {
      get { return m_Version; }
      set { m_Version = value; }
    }

    public string Object
    {
      get { return m_Object; }
      set { m_Object = value; }
    }

    public IEnumerable<ICm6HistoryDetail> Details
    {
      get
      {
        // Creates the shared empty list only once an entry without details is actually read.
        if (m_Details == null && s_NoDetails == null)
        {
          s_NoDetails = new List<ICm6HistoryDetail>();
        }

        // Refreshes parent links once after ReadFrom; UpdateDetailLinks clears the flag, so later
        // reads skip the loop.
        if (m_DetailLinksDirty)
        {
          UpdateDetailLinks();
        }

        return m_Details ?? s_NoDetails;
      }
      set
      {
        if (value == null)
        {
          m_Details = null;
        }
        else
        {
          // Copies the sequence; null clears the list, and the getter then falls back to the
          // shared empty one.
          m_Details = new List<ICm6HistoryDetail>(value); 
        }
      }
    }

    public string Comment
    {
      get { return m_Comment; }
      set { m_Comment = value; }
    }

    public string OperationId
    {
      get { return m_OperationId; }
      set { m_OperationId = value; }
    }

    public string Operator
    {
      get { return m_Operator; }
      set { m_Operator = value; }
    }

    public IDataItem DataItem
    {
      get { return m_DataItem; }
      set { m_DataItem = value; }
    }

    private void UpdateDetailLinks()
    {
      m_DetailLinksDirty = false;

      if (m_Details == null)
      {
        return; 
      }

      foreach(ICm6HistoryDetail detail in m_Details)
      {
        // Only Cm6HistoryDetail instances are linked; other implementations are skipped.
        var historyDetail = detail as Cm6HistoryDetail; 

        if (historyDetail != null)
        {
          historyDetail.ParentEntry = this; 
        }
      }
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      m_DetailLinksDirty = true; 
    }

    public void WriteTo(ICmSerializationTarget target)
    {
    }
  }
}
