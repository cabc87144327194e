/*
 * Carries a ServiceFaultReason as a WCF fault data contract, built either from a reason directly
 * or from a LicenseExceptionType. Through IExtensibleDataObject, members it does not know are kept
 * in ExtensionData across a serialize-deserialize round trip.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  [DataContract(Name = "LicenseServiceFault")]
  public class LicenseServiceFault : IExtensibleDataObject
  {
    [DataMember(Name = "Reason")]
    private ServiceFaultReason m_Reason;
    private ExtensionDataObject m_ExtensionData;

    public LicenseServiceFault(ServiceFaultReason reason)
    {
      m_Reason = reason;
    }

    public LicenseServiceFault(LicenseExceptionType exceptionType)
    {
      // Only CircularReferenceException has its own reason; UnknownError, CommunicationException
      // and any other value all map to UnknownError.
      switch(exceptionType)
      {
        case LicenseExceptionType.UnknownError:
          m_Reason = ServiceFaultReason.UnknownError;
          break;
        case LicenseExceptionType.CommunicationException:
          m_Reason = ServiceFaultReason.UnknownError;
          break;
        case LicenseExceptionType.CircularReferenceException:
          m_Reason = ServiceFaultReason.CircularReference;
          break;
        default:
          m_Reason = ServiceFaultReason.UnknownError;
          break;
      }
    }

    public ServiceFaultReason Reason
    {
      get
      {
        return m_Reason;
      }
      set
      {
        m_Reason = value;
      }
    }

    public ExtensionDataObject ExtensionData
    {
      get { return m_ExtensionData; }
      set { m_ExtensionData = value; }
    }
  }
}
