/*
 * Serializable detail row of a CM6 history entry, holding row, column, old value, new value and
 * comment strings. The parent link is not a data member; Cm6HistoryEntry sets it when its Details
 * are first read after deserialization.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  [CmDataContract]
  public class Cm6HistoryDetail : ICm6HistoryDetail
  {
    [CmDataMember(MemberName = "RowId")]
    private string m_RowId;

    [CmDataMember(MemberName = "ColumnId")]
    private string m_ColumnId;

    [CmDataMember(MemberName = "OldValue")]
    private string m_OldValue;

    [CmDataMember(MemberName = "NewValue")]
    private string m_NewValue;

    [CmDataMember(MemberName = "Comment")]
    private string m_Comment;

    private ICm6HistoryEntry m_ParentEntry; 

    public Cm6HistoryDetail()
    {
    }

    public string RowId
    {
      get { return m_RowId; }
      set { m_RowId = value; }
    }

    public string ColumnId
    {
      get { return m_ColumnId; }
      set { m_ColumnId = value; }
    }

    public string OldValue
    {
      get { return m_OldValue; }
      set { m_OldValue = value; }
    }

    public string NewValue
    {
      get { return m_NewValue; }
      set { m_NewValue = value; }
    }

    public string Comment
    {
      get { return m_Comment; }
      set { m_Comment = value; }
    }

    /// <summary>
    /// One-based position of this instance in its parent's Details, matched by reference. For the
    /// third detail it is 3. It is 0 when there is no parent or when this object is not in the
    /// list.
    /// </summary>
    public int Number
    {
      get
      {
        if (m_ParentEntry == null)
        {
          return 0; 
        }

        int result = 0; 

        foreach(ICm6HistoryDetail detail in m_ParentEntry.Details)
        {
          ++result;

          if (ReferenceEquals(detail, this))
            return result; 
        }

        return 0; 
      }
    }

    public ICm6HistoryEntry ParentEntry
    {
      get { return m_ParentEntry; }
      set { m_ParentEntry = value; }
    }
  }
}
