/*
 * Describes license data read from a dongle. On top of the serial number, mode, error state and
 * expiry kept by LicenseInfoBase, it carries the raw license file text, the per-feature license
 * counts and whether a dongle is attached. The constructors differ only in how the feature counts
 * arrive: as a feature set taken as is, as flag assignments wrapped in a new set, or as an empty
 * set. Equality and hashing extend the base comparison with the connection flag and the feature
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Represents the license information retrieved from the dongle.
    /// </summary>
    /// <remarks>
    /// The copy constructor is a manual deep copy made on purpose to prevent IL code optimization issues!.
    /// </remarks>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class DongleLicenseInfo : LicenseInfoBase
    {
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// The defaults describe no dongle and no features, and the base constructor sets the error
        /// to NoLicenseAvailable and the mode to Standard.
        /// </summary>
        public DongleLicenseInfo()
        {
            LicenseFileContent = String.Empty;
            AvailableLicense = new FeatureSet();
            DongleConnected = false;
        }

        public DongleLicenseInfo(bool dongleConnected, long serialNumber, DateTimeOffset? expirationDate, LicenseError licenseError, LicenseMode mode,
            IFeatureSet availableFeatures, string licenseFileContent)
            : base(serialNumber, expirationDate, licenseError, mode)
        {
            LicenseFileContent = licenseFileContent;
            // The given set is stored by reference; only the copy constructor builds a new set
            // from it.
            AvailableLicense = availableFeatures;
            DongleConnected = dongleConnected;
        }

        public DongleLicenseInfo(bool dongleConnected, long serialNumber, DateTimeOffset? expirationDate, LicenseError licenseError, LicenseMode mode,
            LicenseFlagAssignments availableFeatures, string licenseFileContent)
            : base(serialNumber, expirationDate, licenseError, mode)
        {
            LicenseFileContent = licenseFileContent;
            AvailableLicense = new FeatureSet(availableFeatures);
            DongleConnected = dongleConnected;
        }

        public DongleLicenseInfo(bool dongleConnected, long serialNumber, DateTimeOffset? expirationDate, LicenseError licenseError, LicenseMode mode, string licenseFileContent)
            : base(serialNumber, expirationDate, licenseError, mode)
        {
            LicenseFileContent = licenseFileContent;
            AvailableLicense = new FeatureSet();
            DongleConnected = dongleConnected;
        }

        internal DongleLicenseInfo(DongleLicenseInfo other)
            : base(other)
        {
            // Only the feature set gets a new instance; the flag is a value and the file content
            // is a string.
            AvailableLicense = new FeatureSet(other.AvailableLicense);
            DongleConnected = other.DongleConnected;
            LicenseFileContent = other.LicenseFileContent;
        }

        [CmDataMember]
        public string LicenseFileContent { get; private set; }

        [CmDataMember]
        public IFeatureSet AvailableLicense { get; private set; }


        [CmDataMember]
        public bool DongleConnected { get; internal set; }

        public override string ToString()
        {
            return String.Format("{0}, DongleConnected: {1}", base.ToString(), DongleConnected);
        }

        #region Simple Value Semantics
 
        /// <summary>
        /// Provides structural equality comparison.
        /// </summary>
        /// <returns>
        /// A hash code built from the structural value.
        /// </returns>
        public override int GetHashCode()
        {
            // The base hash is combined by XOR with the connection flag and the feature set's
            // hash, and LicenseFileContent takes no part, as in Equals.
            return base.GetHashCode() ^ DongleConnected.GetHashCode() ^ AvailableLicense.GetHashCode();
        }

        /// <summary>
        /// Tests this object for structural value equality.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns>
        /// True if the other object has the same, structurally correct value.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The base check already rejects null and non-license objects and compares serial
            // number, expiry and effective error, so only the members added here are tested below.
            // LicenseFileContent and Mode are not compared.
            if (!base.Equals(obj))
            {
                return false;
            }

            DongleLicenseInfo other = obj as DongleLicenseInfo;
            if (other == null)
            {
                return false;
            }

            // Check for the same reference.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Check for structurally equal value.
            if (!other.AvailableLicense.Equals(this.AvailableLicense)
                || other.DongleConnected != this.DongleConnected)
            {
                return false;
            }
            
            return true;
        }
     
        #endregion

        /// <summary>
        /// Lists FeatureSet for the serializer, so that AvailableLicense, which is declared as the
        /// IFeatureSet interface, can be mapped to a concrete type. The list is built on the first
        /// call and the same instance is reused after that.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            var retval = s_KnownTypeList;
            if (retval == null)
            {
                retval = new List<Type>
                {
                    typeof(FeatureSet)
                };
                s_KnownTypeList = retval;
            }
            return retval;
        }
    }
}
