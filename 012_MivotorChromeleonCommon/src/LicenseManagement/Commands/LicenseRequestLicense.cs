/*
 * Defines the license request and its reply. RequestLicenseCommand bundles the client Guid, the
 * consumer identity and a FeatureSet built from the requested features. RequestLicenseResult
 * returns a LicenseInfo with the providing identity and two flag assignment sets that are filled
 * in only through setters. Both types override Equals and GetHashCode on a subset of their
 * members. Each lists its concrete member types through a GetKnownTypes method that its
 * CmDataContract attribute names.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class RequestLicenseCommand : ClientCommandBase
    {
        /// <summary>
        /// Typed as the concrete FeatureSet, which matches the FeatureSet entry in GetKnownTypes.
        /// </summary>
        [CmDataMember(MemberName = "RequestedFeatures")]
        FeatureSet m_RequestedFeatureSet;

        [CmDataMember(MemberName = "ConsumerId")]
        LicenseUserIdentification m_ConsumerId;

        [CmDataMember(MemberName = "ClientId")]
        Guid m_ClientId;

        private RequestLicenseCommand()
            : base()
        {
        }

        public RequestLicenseCommand(Guid clientId, LicenseUserIdentification consumerId, IFeatureSet requestedFeatures)
        {
            m_ClientId = clientId;
            m_ConsumerId = consumerId;

            // Wraps the interface value in a new FeatureSet so the stored member has the concrete
            // type the serializer is told about.
            m_RequestedFeatureSet = new FeatureSet(requestedFeatures);
        }

        public override int GetHashCode()
        {
            // Combines the base hash with the ClientId and ConsumerId hashes by XOR, leaving
            // RequestedFeatures out. Equal commands still get equal hashes, because Equals only
            // adds conditions. For example, two commands that differ only in their features share
            // a hash but compare unequal.
            int hash = base.GetHashCode();

            return hash ^ ClientId.GetHashCode() ^ ConsumerId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Base equality is checked first, so whatever ClientCommandBase compares must also
            // match before the three members here are compared.
            if (!base.Equals(obj))
                return false;

            var other = obj as RequestLicenseCommand;

            if (other == null)
                return false;

            // Feature comparison uses the Equals of the stored FeatureSet.
            if (!other.ClientId.Equals(this.ClientId) || !other.ConsumerId.Equals(this.ConsumerId) || !other.RequestedFeatures.Equals(this.RequestedFeatures))
                return false;

            return true;
        }

        public Guid ClientId
        {
            get
            {
                return m_ClientId;
            }
        }

        public LicenseUserIdentification ConsumerId
        {
            get
            {
                return m_ConsumerId;
            }
        }

        public IFeatureSet RequestedFeatures
        {
            get
            {
                return m_RequestedFeatureSet;
            }
        }

        #region used by (Cm)Serializer

        private static List<Type> m_KnownTypeList;

        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(FeatureSet));
                m_KnownTypeList.Add(typeof(LicenseUserIdentification));
            }

            return m_KnownTypeList;
        }

        #endregion

    }

    [CmDataContract(KnownTypes="GetKnownTypes")]
    class RequestLicenseResult : ICmExtensibleDataObject
    {
        // license information: consists of Feature objects
        [CmDataMember(MemberName = "LicenseInfo")]
        private LicenseInfo m_LicenseInfo;

        [CmDataMember(MemberName="LicenseProviderId")]
        private LicenseUserIdentification m_LicenseProviderId;

        /// <summary>
        /// Neither constructor sets this field; it is filled in only through the property setter,
        /// and Equals and GetHashCode ignore it.
        /// </summary>
        [CmDataMember(MemberName = "InstrumentControllerClientLicense")]
        private LicenseFlagAssignments m_InstrumentControllerClientLicense;

        [CmDataMember(MemberName = "LicenseTotal")]
        private LicenseFlagAssignments m_LicenseTotal;

        private static List<Type> m_KnownTypeList;

        public RequestLicenseResult(ILicenseInfo licenseInfo, LicenseUserIdentification licenseProviderId)
        {
            m_LicenseProviderId = licenseProviderId;
            m_LicenseInfo = new LicenseInfo(licenseInfo);
        }

        /// <summary>
        /// Fills LicenseProviderId and LicenseInfo with default instances.
        /// InstrumentControllerClientLicense and LicenseTotal stay null until set.
        /// </summary>
        private RequestLicenseResult()
        {
            m_LicenseProviderId = new LicenseUserIdentification();
            m_LicenseInfo = new LicenseInfo();
        }


        public LicenseInfo LicenseInfo
        {
            get
            { 
                return m_LicenseInfo; 
            }
            set
            { 
                m_LicenseInfo = value; 
            }
        }

        public LicenseUserIdentification LicenseProviderId
        {
            get
            {
                return m_LicenseProviderId;
            }
            set
            {
                m_LicenseProviderId = value;
            }
        }

        public LicenseFlagAssignments InstrumentControllerClientLicense
        {
            get
            {
                return m_InstrumentControllerClientLicense;
            }
            set
            {
                m_InstrumentControllerClientLicense = value;
            }
        }

        public LicenseFlagAssignments LicenseTotal
        {
            get
            {
                return m_LicenseTotal;
            }
            set
            {
                m_LicenseTotal = value;
            }
        }

        public override int GetHashCode()
        {
            // Uses only LicenseInfo and LicenseProviderId, the same two members Equals compares,
            // so the flag assignment sets never affect equality or hashing.
            return this.LicenseInfo.GetHashCode() ^ LicenseProviderId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as RequestLicenseResult;

            if (other == null)
                return false;

            if (!other.LicenseInfo.Equals(this.LicenseInfo))
                return false;

            if (!other.LicenseProviderId.Equals(LicenseProviderId))
                return false;

            return true;
        }

        /// <summary>
        /// Lists only LicenseInfo. The list is built on the first call and reused afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(LicenseInfo));
            }

            return m_KnownTypeList;
        }

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
