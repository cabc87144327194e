/*
 * Fixed license client: both GetLicense overloads return one prebuilt license info made from the
 * feature set given to the constructor, ignoring identification, requested features and the
 * forceUpdate flag. LicenseInfoStub is a plain settable property bag implementing ILicenseInfo.
 */
using System;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Stubs
{
  public class LicenseClientStub : ILicenseClient, IDisposable
  {
    private ILicenseInfo m_LicenseInfo;
    private IFeatureSet m_FeatureSet;
    private SafeEvents<LicenseChangedEventArgs> m_LicenseChangeEvent = new SafeEvents<LicenseChangedEventArgs>();

    public LicenseClientStub(IFeatureSet featureSet)
    {
      m_FeatureSet = featureSet;

      // Fields not set here keep their defaults: ExpirationDate, the fixed and floating feature
      // sets, LicenseServer and LicenseServerVersion stay null and SerialNumber stays 0.
      m_LicenseInfo = new LicenseInfoStub()
      {
        CanExpire = false,
        Expired = false,
        GrantedLicense = m_FeatureSet,
        LicenseError = LicenseError.None,
        Mode = LicenseMode.Standard
      };
    }

    /// <summary>
    /// Shared instances over the full and empty stub feature sets; because GetLicense returns the
    /// same settable LicenseInfoStub each time, a change made through the returned object is seen
    /// by later callers of that instance.
    /// </summary>
    public static LicenseClientStub AllFeatures = new LicenseClientStub(FeatureSetStub.Full);
    public static LicenseClientStub NoFeatures = new LicenseClientStub(FeatureSetStub.Empty);

    #region ILicenseClient Members

    public ILicenseInfo GetLicense(LicenseUserIdentification id, IFeatureSet requestedFeatures, bool forceUpdate)
    {
      return m_LicenseInfo;
    }

    public ILicenseInfo GetLicense(LicenseUserIdentification identification, IFeatureSet requestedFeatures)
    {
      return m_LicenseInfo;
    }

    public event EventHandler<LicenseChangedEventArgs> LicenseChanged
    {
      add { m_LicenseChangeEvent.Add(value); }
      remove { m_LicenseChangeEvent.Remove(value); }
    }

    public LicenseManagementInformation GetInformation(LicenseManagementInformationRequest which)
    {
      // Returns a new default-constructed object on every call.
      return new LicenseManagementInformation();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Holds nothing to release, so disposing does nothing.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion IDisposable Members
  }

  public class LicenseInfoStub : ILicenseInfo
  {
    public LicenseInfoStub()
    {
    }

    #region ILicenseInfo Members

    public bool CanExpire { get; set; }

    public DateTimeOffset? ExpirationDate { get; set; }

    public bool Expired { get; set; }

    public IFeatureSet GrantedFixedLicense { get; set; }

    public IFeatureSet GrantedFloatingLicense { get; set; }

    public IFeatureSet GrantedLicense { get; set; }

    public LicenseError LicenseError { get; set; }

    public string LicenseServer { get; set; }

    public LicenseMode Mode { get; set; }

    public long SerialNumber { get; set; }

    public Version LicenseServerVersion { get; set; }

    #endregion ILicenseInfo Members
  }
}
