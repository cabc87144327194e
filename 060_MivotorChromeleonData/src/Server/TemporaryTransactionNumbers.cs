/*
 * Assigns sequential temporary numbers, starting at 1, to actual transaction numbers, and records
 * every parent id that asked for each one. GetTemporaryNumber fills the mapping,
 * GetTemporaryNumbers reads it back as flat records, and Reset empties it and restarts the
 * numbering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class TemporaryTransactionNumbers
  {
    private const Int64 FirstNumber = 1;

    public TemporaryTransactionNumbers()
    {
      m_Mappings = new Dictionary<Int64, MappingValue>();
      m_NextNumber = FirstNumber;
    }

    public Int64 GetTemporaryNumber(Guid parentId, Int64 actualNumber)
    {
      MappingValue mapping;
      // For example, (A, 500) gives 1, (B, 730) gives 2, and (C, 500) gives 1 again, with 500 now
      // listed for both A and C. A repeated parent id for the same number is kept only once by the
      // set.
      if (!m_Mappings.TryGetValue(actualNumber, out mapping))
      {
        Int64 nextNumber = m_NextNumber;
        m_NextNumber++;

        mapping = new MappingValue();
        mapping.Temporary = nextNumber;
        m_Mappings.Add(actualNumber, mapping);
      }

      // MappingValue is a class, so adding to the instance from TryGetValue updates the stored
      // entry.
      mapping.ParentIds.Add(parentId);
      return mapping.Temporary;
    }

    /// <summary>
    /// Yields lazily, one record per pair of actual number and parent id. A call to
    /// GetTemporaryNumber or Reset that adds or removes entries during enumeration changes the
    /// collections being iterated and makes the enumeration throw InvalidOperationException.
    /// </summary>
    public IEnumerable<TemporaryChildrenTransactionNumber> GetTemporaryNumbers()
    {
      foreach (var pair in m_Mappings)
      {
        foreach (var guid in pair.Value.ParentIds)
        {
          TemporaryChildrenTransactionNumber temporaryChildrenTransactionNumber = new TemporaryChildrenTransactionNumber();
          temporaryChildrenTransactionNumber.ParentId = guid;
          temporaryChildrenTransactionNumber.Actual = pair.Key;
          temporaryChildrenTransactionNumber.Temporary = pair.Value.Temporary;
          yield return temporaryChildrenTransactionNumber;
        }
      }
    }

    public void Reset()
    {
      m_Mappings.Clear();
      // After Reset the numbering restarts at 1, so numbers handed out earlier are given out
      // again.
      m_NextNumber = FirstNumber;
    }

    private class MappingValue
    {
      public MappingValue()
      {
        ParentIds = new HashSet<Guid>();
        Temporary = 0;
      }

      public readonly ISet<Guid> ParentIds;

      public Int64 Temporary;
    }

    private readonly IDictionary<Int64, MappingValue> m_Mappings;

    private Int64 m_NextNumber;
  }
}
