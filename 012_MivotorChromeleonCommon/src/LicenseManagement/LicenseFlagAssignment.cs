/*
 * Holds one license id with its count as a data-contract object that raises PropertyChanged only
 * when a value actually changes; the id comparison ignores case.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  /// <summary>
  ///   Used to transport additional license flag information.
  /// </summary>
  [CmDataContract]
  public class LicenseFlagAssignment : INotifyPropertyChanged
  {
    private string m_LicenseId;
    private int m_LicenseCount;

    #region constructor

    public LicenseFlagAssignment()
    {
    }

    /// <summary>
    /// A license named without a count counts as one.
    /// </summary>
    public LicenseFlagAssignment(String licenseId)
    {
      LicenseId = licenseId;
      LicenseCount = 1;
    }

    public LicenseFlagAssignment(String licenseId, int licenseCount)
    {
      LicenseId = licenseId;
      LicenseCount = licenseCount;
    }

    #endregion constructor

    public String LicenseId
    {
      get { return m_LicenseId; }
      set
      {
        // Case-insensitive check: if the id is abc, assigning ABC stores nothing and raises no
        // event, so the original casing stays.
        if (!string.Equals(m_LicenseId, value, StringComparison.OrdinalIgnoreCase))
        {
          m_LicenseId = value;
          OnPropertyChanged();
        }
      }
    }

    public int LicenseCount
    {
      get { return m_LicenseCount; }
      set
      {
        if (m_LicenseCount != value)
        {
          m_LicenseCount = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name, and copying the handler to a local
    /// avoids a race with an unsubscribe between the null check and the call.
    /// </summary>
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
      return string.Format("Id: {0}, Count: {1}", this.LicenseId, this.LicenseCount);
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
