/*
 * Common license state shared by license info types: serial number, mode, error state and an
 * optional expiry, stored in serializable fields, with the two enums wrapped in serialization
 * adapters. LicenseError does not always return the stored error: a stored None becomes Expired
 * once the expiry has passed. Expired and CanExpire are computed on each read from ExpirationDate
 * and the local clock. Setters are internal, so code outside the assembly cannot change the values
 * after construction. Equality and hashing use the serial number, the expiry and the effective
 * error, and Mode takes no part.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Contains a common part for license information.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public abstract class LicenseInfoBase : ICmExtensibleDataObject
    {
        /// <summary>
        /// The field initializers create the adapters, and because the fields are readonly they are
        /// never replaced; constructors only change their Value.
        /// </summary>
        [CmDataMember]
        private readonly EnumSerializationAdapter<LicenseError> m_State = new EnumSerializationAdapter<LicenseError>();

        [CmDataMember]
        private readonly EnumSerializationAdapter<LicenseMode> m_Mode = new EnumSerializationAdapter<LicenseMode>();

        // This member is nullable to match with the other members.
        // ReSharper disable RedundantNameQualifier
        // ReSharper disable ConvertToConstant.Local
        [CmDataMember]
        private System.Nullable<DateTimeOffset> m_ExpirationDate = null;
        // ReSharper restore ConvertToConstant.Local
        // ReSharper restore RedundantNameQualifier

        [CmDataMember]
        private long m_SerialNumber = 0;

        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// The defaults describe no license: no expiry, Standard mode, NoLicenseAvailable and
        /// serial number 0.
        /// </summary>
        public LicenseInfoBase()
        {
            m_ExpirationDate = null;
            m_Mode.Value = LicenseMode.Standard;
            m_State.Value = LicenseError.NoLicenseAvailable;
        }

        public LicenseInfoBase(long serialNumber, DateTimeOffset? expirationDate, LicenseError licenseError, LicenseMode mode)
        {
            m_SerialNumber = serialNumber;
            m_ExpirationDate = expirationDate;
            m_Mode.Value = mode;
            m_State.Value = licenseError;
        }

        /// <summary>
        /// Leaves the serial number at 0 and the expiry at null.
        /// </summary>
        internal LicenseInfoBase(LicenseError licenseError, LicenseMode mode)
        {
            m_Mode.Value = mode;
            m_State.Value = licenseError;
            m_ExpirationDate = null;
        }

        internal LicenseInfoBase(LicenseInfoBase other)
        {
            // Copies through the properties, and reading LicenseError yields the effective state,
            // so copying a stored None whose expiry has passed stores Expired in the copy.
            ExpirationDate = other.ExpirationDate;
            LicenseError = other.LicenseError;
            Mode = other.Mode;
            SerialNumber = other.SerialNumber;
        }

        /// <summary>
        /// Gets the serial number formated to be compatible with NFP or dongle licenses.
        /// </summary>
        public long SerialNumber
        {
            get { return m_SerialNumber; }
            internal set { m_SerialNumber = value; }
        }

        /// <summary>
        /// Gets whether there is a floating or standard license.
        /// </summary>
        public LicenseMode Mode
        {
            get { return m_Mode.Value; }
            internal set { m_Mode.Value = value; }
        }

        /// <summary>
        /// Gets the state of the dongle license, <see cref="LicenseError"/>.
        /// </summary>
        public LicenseError LicenseError
        {
            get
            {
                // A stored None with an expiry of yesterday returns Expired, and a stored None
                // with no expiry stays None. Any other stored error is returned unchanged, even
                // when the expiry has passed.
                if (m_State.Value == LicenseError.None && Expired)
                {
                    return LicenseError.Expired;
                }

                return m_State.Value;
            }

            internal set { m_State.Value = value; }
        }

        /// <summary>
        /// Gets the dongle license expiration date.
        /// </summary>
        public DateTimeOffset? ExpirationDate
        {
            get { return m_ExpirationDate; }
            internal set { m_ExpirationDate = value; }
        }

        /// <summary>
        /// Can the dongle license expire?
        /// </summary>
        public bool CanExpire
        {
            // A null expiry means the license never expires.
            get { return (ExpirationDate != null); }
        }

        /// <summary>
        /// Gets whether the license is expired.
        /// </summary>
        public bool Expired
        {
            get
            {
                bool hasExpired = false;
                // DateTime.Now is converted to a DateTimeOffset at the local offset, so the
                // comparison uses absolute time: an expiry of 10:00 UTC counts as passed at 11:30
                // local time in a +01:00 zone, which is 10:30 UTC.
                if (CanExpire 
                    && ExpirationDate.Value < DateTime.Now)
                {
                    hasExpired = true;
                }
                return hasExpired;
            }
        }


        /// <summary>
        /// Provides structural equality comparison.
        /// </summary>
        /// <returns>
        /// A hash code built from the structural value.
        /// </returns>
        public override int GetHashCode()
        {
            // Built from the effective LicenseError as read at call time. Mode and the expiry
            // value are left out, and only whether an expiry is set counts.
            return SerialNumber.GetHashCode() ^ LicenseError.GetHashCode() ^ CanExpire.GetHashCode();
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
            // Check for reference equality of types (eg. null).
            LicenseInfoBase other = obj as LicenseInfoBase;
            // The cast accepts any LicenseInfoBase subtype; subclasses add their own type check
            // after calling this method.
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
            if (other.CanExpire == this.CanExpire &&
                other.ExpirationDate == this.ExpirationDate &&
                other.LicenseError == this.LicenseError &&
                other.SerialNumber == this.SerialNumber)
            {
                // Reached when the serial number, the expiry (which also decides CanExpire) and
                // the effective error all match; Mode is not compared.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Output as string.
        /// </summary>
        /// <returns>The string abstraction for this instance.</returns>
        /// <remarks>This is for debugging purposes only.</remarks>
        public override string ToString()
        {
            return string.Format("SerialNumber: {0}, Mode: {1}, LicenseError: {2}, ExpirationDate: {3}, CanExpire: {4}, Expired: {5}", 
                SerialNumber, Mode, LicenseError, ExpirationDate, CanExpire, Expired);
        }

        /// <summary>
        /// Lists FeatureSet for the serializer; the list is built on the first call and the same
        /// instance is returned after that.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            var retval = s_KnownTypeList;
            if (retval == null)
            {
                retval = new List<Type>
                {
                    typeof (FeatureSet)
                };
                s_KnownTypeList = retval;
            }
            return retval;
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
