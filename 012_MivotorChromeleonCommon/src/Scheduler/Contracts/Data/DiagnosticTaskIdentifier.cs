/*
 * Identifies a diagnostic task by a required instrument name and an optional command identifier,
 * with equality that ignores case. Both fields are serialized directly as CmDataMember fields, and
 * only InstrumentName can change after construction. Equals, == and != and GetHashCode all compare
 * the strings with OrdinalIgnoreCase and also take ExtensionData into account. Two identifiers
 * with the same names but different extension data objects are therefore not equal.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  using System;
  using System.Runtime.Serialization;

  using Mivotor.Common.Serialization;

  /// <summary>
  /// Summary description for DiagnosticTaskIdentifier.
  /// </summary>
  [CmDataContract]
  public class DiagnosticTaskIdentifier : IExtensibleDataObject, ICmSerializable, ICloneable, IEquatable<DiagnosticTaskIdentifier>
  {
    [CmDataMember(MemberName = "InstrumentName", IsRequired = true)]
    private String m_InstrumentName;

    [CmDataMember(MemberName = "CommandIdentifier", IsRequired = false)]
    private String m_CommandIdentifier;

    private ExtensionDataObject m_ExtensionData;

    /// <summary>
    /// A null or empty instrumentName throws ArgumentException; commandIdentifier may be null.
    /// </summary>
    public DiagnosticTaskIdentifier(String instrumentName, String commandIdentifier)
    {
      if (string.IsNullOrEmpty(instrumentName))
      {
        throw new ArgumentException("Empty instrumentName");
      }

      m_InstrumentName = instrumentName;
      m_CommandIdentifier = commandIdentifier;
    }

    /// <summary>
    /// This constructor leaves InstrumentName null, so the non-empty rule holds only for instances
    /// built through the other constructor or the setter.
    /// </summary>
    public DiagnosticTaskIdentifier()
    {
    }

    public String InstrumentName
    {
      get
      {
        return m_InstrumentName;
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentException("Empty instrumentName");
        }

        m_InstrumentName = value;
      }
    }

    public String CommandIdentifier
    {
      get
      {
        return m_CommandIdentifier;
      }
    }

    public ExtensionDataObject ExtensionData
    {
      get
      {
        return m_ExtensionData;
      }
      set
      {
        m_ExtensionData = value;
      }
    }

    public void WriteTo(ICmSerializationTarget target)
    {
    }

    public void ReadFrom(ICmSerializationSource source)
    {
    }

    /// <summary>
    /// The copy takes both strings but not ExtensionData. A clone of an instance with extension
    /// data is therefore not Equal to it, and cloning an instance whose InstrumentName is still
    /// null throws ArgumentException.
    /// </summary>
    public object Clone()
    {
      return new DiagnosticTaskIdentifier(m_InstrumentName, m_CommandIdentifier);
    }

    public bool Equals(DiagnosticTaskIdentifier other)
    {
      if (other == null)
      {
        return false;
      }

      bool retVal = true;

      // Case is ignored, so "Pump1" matches "PUMP1". A null string matches only another null.
      retVal = retVal && string.Equals(this.InstrumentName, other.InstrumentName, StringComparison.OrdinalIgnoreCase);
      retVal = retVal && string.Equals(this.CommandIdentifier, other.CommandIdentifier, StringComparison.OrdinalIgnoreCase);
      // ExtensionDataObject has no overloaded ==, so this is a reference comparison; two null
      // values count as equal.
      retVal = retVal && this.ExtensionData == other.ExtensionData;

      return retVal;
    }

    public override bool Equals(object obj)
    {
      if ((obj == null) || ! (obj is DiagnosticTaskIdentifier))
      {
        return false;
      }

      return this.Equals((DiagnosticTaskIdentifier) obj);
    }

    public static bool operator ==(DiagnosticTaskIdentifier left, DiagnosticTaskIdentifier right)
    {
      // Two nulls are equal, and null never equals a non-null instance; a non-null left side goes
      // through Equals.
      if (object.ReferenceEquals(left, null))
      {
        if (object.ReferenceEquals(right, null))
        {
          return true;
        }

        return false;
      }

      return left.Equals(right);
    }

    public static bool operator !=(DiagnosticTaskIdentifier left, DiagnosticTaskIdentifier right)
    {
      return !(left == right);
    }

    public override int GetHashCode()
    {
      // The hash uses the same case-insensitive comparer as Equals, so equal identifiers get equal
      // hashes. Because XOR is symmetric, instrument "A" with command "B" hashes the same as
      // instrument "B" with command "A".
      int hash = (this.CommandIdentifier == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.CommandIdentifier))
        ^ (this.InstrumentName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.InstrumentName));
      if (this.ExtensionData != null)
      {
        // Mixing in ExtensionData keeps the hash consistent with Equals, which also requires
        // matching ExtensionData.
        hash ^= this.ExtensionData.GetHashCode();
      }

      return hash;
    }
  }
}
