/*
 * Holds the connection and handling settings for an autosampler, fills them with defaults on
 * construction, and turns them into display text. GetText builds an aligned, indented summary of
 * five settings through AddSubItem, and GetAuditLines compares the same five with an earlier copy
 * to list only those that changed. The address is stored as a string and exposed as a parsed
 * IPAddress through a property. Serialization attributes mark the public fields as the stored
 * form, and Clone delegates copying to a shared utility.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    [DataContract]
    [Serializable]
    public class TriPlusIIConfigurationData : ValueObjectBase, ICloneable
    {
        #region Constants

        /// <summary>
        /// Default values that SetDefault applies to the matching fields below.
        /// </summary>
        public const int TCPPort_Default = 64000;
        public const int ConnectionTimeout_Default = 500;
        public const eInstrumentMode InstrumentMode_Default = eInstrumentMode.Main;
        public const eErrorHandleMode ErrorHandleMode_Default = eErrorHandleMode.Skip_All;
        public const bool IsDisableHandheldControl_Default = false;
        public const bool IsExtractInjectionVolumeFromMethod_Default = true;
        public const bool IsReadBarcode_Default = true;

        public const string DeviceName_Default = "TriPlusRHS_Autosampler";
        /// <summary>
        /// Plain int zero, which C# converts implicitly to eTriPlusType when SetDefault assigns it.
        /// </summary>
        public const int TriPlusType_Default = 0;

        #endregion Constants

        #region Public Members

        [DataMember] public int TCPPort;
        [DataMember] public int ConnectionTimeout;
        [DataMember] public eInstrumentMode InstrumentMode;
        [DataMember] public eErrorHandleMode ErrorHandleMode;
        [DataMember] public bool IsDisableHandheldControl;
        [DataMember] public bool IsExtractInjectionVolumeFromMethod;
        [DataMember] public bool IsReadBarcode;
        /// <summary>
        /// Stored form of the address. The IPAddress property below reads and writes this string.
        /// </summary>
        [DataMember] public string IPAddressString;

        [DataMember] public string DeviceName;
        [DataMember] public eTriPlusType TriPlusType;


        #region Construction

        /// <summary>
        /// Every new instance starts out with the values that SetDefault assigns.
        /// </summary>
        public TriPlusIIConfigurationData()
        {
            Init();
        }

        #endregion Construction

        /// <summary>
        /// Produces one line each for connection mode, handheld control, barcode reading, network
        /// IP and error mode. Port, timeout, injection-volume, device name and type are not shown.
        /// </summary>
        public IList<string> GetText()
        {
            List<string> infoList = new List<string>();

            AddSubItem(infoList, ResourceUtility.GetString("ConfigParameter_InstrumentConnection"),
                       EnumToStringUtility.EnumToString(InstrumentMode));
            // The flag is negative, so true shows as Disabled.
            AddSubItem(infoList, ResourceUtility.GetString("ConfigParameter_HandheldControl"),
                       IsDisableHandheldControl ? ResourceUtility.GetString("ConfigParameter_Disabled") : ResourceUtility.GetString("ConfigParameter_Enabled"));
            AddSubItem(infoList, ResourceUtility.GetString("ConfigParameter_ReadBarcode"),
                       IsReadBarcode ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"));
            AddSubItem(infoList, ResourceUtility.GetString("ConfigParameter_NetworkIP"),
                       IPAddressString);
            AddSubItem(infoList, ResourceUtility.GetString("ConfigParameter_ErrorMode"),
                       EnumToStringUtility.EnumToString(ErrorHandleMode));

            return infoList;
        }

        /// <summary>
        /// Returns audit lines only for the five settings that GetText shows, and only where they
        /// differ. The argument must not be null, because its fields are read without a check. Each
        /// line is a label followed by the ChangedFromTo format, filled with the old value and then
        /// the new one.
        /// </summary>
        public IList<string> GetAuditLines(TriPlusIIConfigurationData originalConfigurationData)
        {
            List<string> list = new List<string>();

            if (InstrumentMode != originalConfigurationData.InstrumentMode)
            {
                list.Add(ResourceUtility.GetString("ConfigParameter_InstrumentConnection") + string.Format(
                    ResourceUtility.GetString("ConfigParameter_ChangedFromTo"),
                    EnumToStringUtility.EnumToString(originalConfigurationData.InstrumentMode),
                    EnumToStringUtility.EnumToString(InstrumentMode)));
            }
            // Both texts are built before the comparison, so they are computed even when nothing
            // changed.
            var originalText = originalConfigurationData.IsDisableHandheldControl
                                   ? ResourceUtility.GetString("ConfigParameter_Disabled")
                                   : ResourceUtility.GetString("ConfigParameter_Enabled");
            var newText = IsDisableHandheldControl
                              ? ResourceUtility.GetString("ConfigParameter_Disabled")
                              : ResourceUtility.GetString("ConfigParameter_Enabled");
            if (IsDisableHandheldControl != originalConfigurationData.IsDisableHandheldControl)
            {
                list.Add(ResourceUtility.GetString("ConfigParameter_HandheldControl") + string.Format(
                    ResourceUtility.GetString("ConfigParameter_ChangedFromTo"),
                    originalText,
                    newText));
            }
            originalText = originalConfigurationData.IsReadBarcode
                                   ? ResourceUtility.GetString("Method_Parameter_Yes")
                                   : ResourceUtility.GetString("Method_Parameter_No");
            newText = IsReadBarcode
                              ? ResourceUtility.GetString("Method_Parameter_Yes")
                              : ResourceUtility.GetString("Method_Parameter_No");
            if (IsReadBarcode != originalConfigurationData.IsReadBarcode)
            {
                list.Add(ResourceUtility.GetString("ConfigParameter_ReadBarcode") + string.Format(
                    ResourceUtility.GetString("ConfigParameter_ChangedFromTo"),
                    originalText,
                    newText));
            }
            // Plain string comparison, so two spellings of the same address count as a change.
            if (IPAddressString != originalConfigurationData.IPAddressString)
            {
                list.Add(ResourceUtility.GetString("ConfigParameter_NetworkIP") + string.Format(
                    ResourceUtility.GetString("ConfigParameter_ChangedFromTo"),
                    originalConfigurationData.IPAddressString,
                    IPAddressString));
            }
            if (ErrorHandleMode != originalConfigurationData.ErrorHandleMode)
            {
                list.Add(ResourceUtility.GetString("ConfigParameter_ErrorMode") + string.Format(
                    ResourceUtility.GetString("ConfigParameter_ChangedFromTo"),
                    EnumToStringUtility.EnumToString(originalConfigurationData.ErrorHandleMode),
                    EnumToStringUtility.EnumToString(ErrorHandleMode)));
            }

            return list;
        }
        /// <summary>
        /// XmlIgnore and the lack of DataMember keep this property out of both XML and
        /// data-contract output. Only IPAddressString is stored.
        /// </summary>
        [XmlIgnore]
        public IPAddress IPAddress
        {
            // Parses on every read. An invalid string throws FormatException and a null one throws
            // ArgumentNullException.
            get { return IPAddress.Parse(IPAddressString); }
            // Stores the address's text form. A null value throws here.
            set { IPAddressString = value.ToString(); }
        }

        /// <summary>
        /// Returns a newly parsed instance on each call.
        /// </summary>
        public static IPAddress IPAddress_Default()
        {
            return IPAddress.Parse("192.168.1.100");
        }

        #endregion Public Members


        #region Construction itnerfaces

        internal void SetDefault()
        {
            // Goes through the property, so IPAddressString ends up holding the default address
            // text.
            IPAddress = IPAddress_Default();

            TCPPort = TCPPort_Default;
            ConnectionTimeout = ConnectionTimeout_Default;
            InstrumentMode = InstrumentMode_Default;
            ErrorHandleMode = ErrorHandleMode_Default;
            IsDisableHandheldControl = IsDisableHandheldControl_Default;
            IsExtractInjectionVolumeFromMethod = IsExtractInjectionVolumeFromMethod_Default;
            IsReadBarcode = IsReadBarcode_Default;

            DeviceName = DeviceName_Default;
            TriPlusType = TriPlusType_Default;
        }
        #endregion Construction itnerfaces

        #region private

        void Init()
        {
            SetDefault();
        }

        /// <summary>
        /// Indents the label by three spaces. When a value is present, it adds a colon and pads
        /// with spaces to column 42 before the value. For example, a 12-character label gives
        /// 3+12+1=16 characters, then 26 spaces, then the value. Labels already at 42 characters or
        /// longer get no padding. An empty or null value leaves the bare indented label with no
        /// colon.
        /// </summary>
        private void AddSubItem(IList<string> list, string label, string value)
        {
            string item = "   ";
            item += label;
            if (!string.IsNullOrEmpty(value))
            {
                item += ":";
                if (item.Length < 42)
                    item += new string(' ', 42 - item.Length);
                item += value;
            }
            list.Add(item);
        }
        #endregion private

        #region ICloneable Members

        public object Clone()
        {
            // The copy is made entirely by GenericUtilities.Clone.
            return GenericUtilities.Clone(this);
        }

        #endregion ICloneable Members
    }
}
