/*
 * Holds the sequence-level settings that extend a sequence item: vault version stamps, original
 * and redirected item IDs, import and qualification flags, report options, notification settings
 * and custom formulas. The copy constructor backs Clone. It deep-copies the versions and formulas
 * but shares NotificationSettings. ReadFrom and WriteTo move the version stamps and item IDs only
 * when the serialization conditions define "LoadSaveDataVault" as true, and they move custom
 * formulas in every case. The remaining flag and string properties are marked with CmDataMember
 * attributes instead. IsDefault reports whether every one of these fields still holds its empty
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// KnownTypes refers by name to the static GetKnownTypes method at the end of the class, which
    /// adds CustomFormula and NotificationSettings as extra types.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class ExtensibleSequenceData : ExtensibleItemData, ICmSerializable
    {
        /// <summary>
        /// ReadFrom and WriteTo store the three version stamps as four-part strings under these tag
        /// names, so both sides must use the same names for a round trip.
        /// </summary>
        private const string OriginalDataVaultSchemaVersionId = "OriginalDataVaultSchemaVersion";
        private const string OriginalDataVaultServiceVersionId = "OriginalDataVaultServiceVersion";
        private const string XVaultServiceVersionId = "XVaultServiceVersion";

        /// <summary>
        /// Tag names for the two item IDs, written by WriteItemId and read back by ReadItemId.
        /// </summary>
        private const string OriginalItemIdTagName = "OriginalItemId";
        private const string RedirectedItemIdTagName = "RedirectedItemId";

        /// <summary>
        /// May be null, because the setter accepts null; the CustomFormulas getter replaces null
        /// with a new empty list on demand.
        /// </summary>
        private List<CustomFormula> m_CustomFormulas;

        public ExtensibleSequenceData()
        {
            // default ctor for serialization support
        }

        /// <summary>
        /// Versions are cloned so the copy can change them on its own, and custom formulas are
        /// copied one by one through CopyCustomFormulas. NotificationSettings and the strings are
        /// assigned by reference, so both instances share the same NotificationSettings object.
        /// </summary>
        public ExtensibleSequenceData([NotNull] ExtensibleSequenceData other)
            : base(other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            if (other.OriginalDataVaultSchemaVersion != null)
                OriginalDataVaultSchemaVersion = (Version)other.OriginalDataVaultSchemaVersion.Clone();
            if (other.OriginalDataVaultServiceVersion != null)
                OriginalDataVaultServiceVersion = (Version)other.OriginalDataVaultServiceVersion.Clone();
            if (other.XVaultServiceVersion != null)
                XVaultServiceVersion = (Version)other.XVaultServiceVersion.Clone();
            RedirectItemId = other.RedirectItemId;
            OriginalItemId = other.OriginalItemId;
            DisplayingImportedResults = other.DisplayingImportedResults;
            IsImported = other.IsImported;
            CustomFormulas = CopyCustomFormulas(other.CustomFormulas);
            CreatedByQualificationRun = other.CreatedByQualificationRun;
            FormerExternalDefaultReportTemplate = other.FormerExternalDefaultReportTemplate;
            FormerExternalDefaultDataPresentationLayout = other.FormerExternalDefaultDataPresentationLayout;
            UsesMSDevice = other.UsesMSDevice;
            NotificationSettings = other.NotificationSettings;
            PrintReport = other.PrintReport;
            ExportReport = other.ExportReport;
            SaveElectronicReport = other.SaveElectronicReport;
            ReportingOption = other.ReportingOption;
        }

        /// <summary>
        /// Goes through the copy constructor, so the result gets its own versions and formula list
        /// but shares NotificationSettings with this instance.
        /// </summary>
        public override object Clone()
        {
            return new ExtensibleSequenceData(this);
        }

        /// <summary>
        /// The three version stamps and the two item IDs below carry no CmDataMember attribute;
        /// ReadFrom and WriteTo persist them, and only while the LoadSaveDataVault condition is
        /// true.
        /// </summary>
        public Version OriginalDataVaultSchemaVersion { get; set; }

        public Version OriginalDataVaultServiceVersion { get; set; }

        public Version XVaultServiceVersion { get; set; }

        public Guid RedirectItemId { get; set; }

        public Guid OriginalItemId { get; set; }

        [CmDataMember(MemberName = "CreatedByQualificationRun")]
        public bool CreatedByQualificationRun { get; set; }

        [CmDataMember(MemberName = "IsImported")]
        public bool IsImported { get; set; }

        [CmDataMember(MemberName = "DisplayingImportedResults")]
        public bool DisplayingImportedResults { get; set; }

        [CmDataMember(MemberName = "FormerExternalDefaultReportTemplate", IsRequired = false)]
        public string FormerExternalDefaultReportTemplate { get; set; }

        [CmDataMember(MemberName = "FormerExternalDefaultDataPresentationLayout", IsRequired = false)]
        public string FormerExternalDefaultDataPresentationLayout { get; set; }

        [CmDataMember(MemberName = "UsesMSDevice")]
        public bool UsesMSDevice { get; set; }

        [CmDataMember(MemberName = "NotificationSettings")]
        public NotificationSettings NotificationSettings { get; set; }

        /// <summary>The reports of the sequence are printed as its injections end (the report manager reads it).</summary>
        [CmDataMember(MemberName = "PrintReport", IsRequired = false)]
        public bool PrintReport { get; set; }

        [CmDataMember(MemberName = "ExportReport", IsRequired = false)]
        public bool ExportReport { get; set; }

        [CmDataMember(MemberName = "SaveElectronicReport", IsRequired = false)]
        public bool SaveElectronicReport { get; set; }

        [CmDataMember(MemberName = "ReportingOption", IsRequired = false)]
        public Mivotor.InstrumentServerInterfaces.ReportingOption ReportingOption { get; set; }

        /// <summary>
        /// True only if each field has its empty value: null versions and NotificationSettings,
        /// false flags, Guid.Empty IDs, null or empty strings, the default ReportingOption and no
        /// custom formulas. An empty template string counts as default just as null does. Reading
        /// CustomFormulas here creates the empty backing list if it was null.
        /// </summary>
        public override bool IsDefault
        {
            get
            {
                return OriginalDataVaultSchemaVersion == null
                       && OriginalDataVaultServiceVersion == null
                       && XVaultServiceVersion == null
                       && IsImported == false
                       && DisplayingImportedResults == false
                       && CreatedByQualificationRun == false
                       && CustomFormulas.Any() == false
                       && string.IsNullOrEmpty(FormerExternalDefaultReportTemplate)
                       && string.IsNullOrEmpty(FormerExternalDefaultDataPresentationLayout)
                       && RedirectItemId == Guid.Empty
                       && OriginalItemId == Guid.Empty
                       && UsesMSDevice == false
                       && NotificationSettings == null
                       && !PrintReport && !ExportReport && !SaveElectronicReport
                       && ReportingOption == default(Mivotor.InstrumentServerInterfaces.ReportingOption);
            }
        }

        /// <summary>
        /// Never returns null: a null backing field, left by the setter or by ReadFrom, becomes a
        /// new empty list on the first get. The setter stores the given list itself, without
        /// copying it.
        /// </summary>
        public List<CustomFormula> CustomFormulas
        {
            get
            {
                if (m_CustomFormulas == null)
                    m_CustomFormulas = new List<CustomFormula>();
                return m_CustomFormulas;
            }
            set
            {
                m_CustomFormulas = value;
            }
        }

        /// <summary>
        /// Builds a new list holding one CustomFormula copy per input item, made by the
        /// CustomFormula copy constructor, so edits to the copies do not reach the source. Input
        /// order is kept, and a null input yields an empty list rather than null.
        /// </summary>
        internal List<CustomFormula> CopyCustomFormulas(IEnumerable<CustomFormula> other)
        {
            List<CustomFormula> copies = new List<CustomFormula>();
            if (other == null)
                return copies;

            foreach (CustomFormula customFormula in other)
            {
                CustomFormula copy = new CustomFormula(customFormula);
                copies.Add(copy);
            }

            return copies;
        }

        #region ICmSerializable Members

        /// <summary>
        /// The data-vault fields are read only when the condition LoadSaveDataVault is defined as
        /// the bool true. A missing condition or a non-bool value skips them and leaves their
        /// current values. Each version string is parsed only if it was found and is not empty, so
        /// a stored null keeps the property as it was.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            object dataVaultOnly = source.Conditions.GetDefinedValue("LoadSaveDataVault");
            if (dataVaultOnly is bool && (bool)dataVaultOnly)
            {
                string dataVaultSchemaVersion;
                if (source.ReadString(OriginalDataVaultSchemaVersionId, out dataVaultSchemaVersion, false)
                    && !String.IsNullOrEmpty(dataVaultSchemaVersion))
                {
                    // The Version constructor throws on a string it cannot parse, so a malformed
                    // stored value stops the read at this point.
                    OriginalDataVaultSchemaVersion = new Version(dataVaultSchemaVersion);
                }

                string dataVaultServiceVersion;
                if (source.ReadString(OriginalDataVaultServiceVersionId, out dataVaultServiceVersion, false)
                    && !String.IsNullOrEmpty(dataVaultServiceVersion))
                {
                    OriginalDataVaultServiceVersion = new Version(dataVaultServiceVersion);
                }

                string xVaultServiceVersion;
                if (source.ReadString(XVaultServiceVersionId, out xVaultServiceVersion, false)
                     && !String.IsNullOrEmpty(xVaultServiceVersion))
                {
                    XVaultServiceVersion = new Version(xVaultServiceVersion);
                }

                // An item ID that is missing, empty or not a valid GUID comes back as Guid.Empty.
                OriginalItemId = ReadItemId(source, OriginalItemIdTagName);
                RedirectItemId = ReadItemId(source, RedirectedItemIdTagName);
            }

            // This read sits outside the data-vault branch, so formulas load in every mode. If the
            // result is null, the CustomFormulas getter turns it into an empty list.
            CustomFormulas = source.ReadKnownObject<List<CustomFormula>>("CustomFormulas", false);
        }

        /// <summary>
        /// Mirrors ReadFrom: the same LoadSaveDataVault check guards the version stamps and item
        /// IDs, so both sides must see the same condition for those fields to survive a round trip.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            object dataVaultOnly = target.Conditions.GetDefinedValue("LoadSaveDataVault");
            if (dataVaultOnly is bool && (bool)dataVaultOnly)
            {
                string dataVaultSchemaVersion = null;
                if (OriginalDataVaultSchemaVersion != null)
                {
                    // ToString(4) writes all four components, for example 10.2.0.15. It needs
                    // build and revision to be defined; for a Version parsed from "10.2",
                    // ToString(4) throws ArgumentException.
                    dataVaultSchemaVersion = OriginalDataVaultSchemaVersion.ToString(4);
                }

                // A null version is written as a null string, which ReadFrom treats as absent and
                // skips.
                target.WriteString(OriginalDataVaultSchemaVersionId, dataVaultSchemaVersion);

                string dataVaultServiceVersion = null;
                if (OriginalDataVaultServiceVersion != null)
                {
                    dataVaultServiceVersion = OriginalDataVaultServiceVersion.ToString(4);
                }

                target.WriteString(OriginalDataVaultServiceVersionId, dataVaultServiceVersion);

                string xvaultServiceVersion = null;
                if (XVaultServiceVersion != null)
                {
                    xvaultServiceVersion = XVaultServiceVersion.ToString(4);
                }

                target.WriteString(XVaultServiceVersionId, xvaultServiceVersion);

                WriteItemId(target, OriginalItemIdTagName, OriginalItemId);
                WriteItemId(target, RedirectedItemIdTagName, RedirectItemId);
            }

            // Formulas are written only when the list has items. An omitted empty list comes back
            // as an empty list through the getter after ReadFrom.
            if (CustomFormulas.Any())
                target.WriteObject("CustomFormulas", CustomFormulas);
        }

        /// <summary>
        /// Writes Guid.Empty as a null string instead of formatting it; ReadItemId turns a null or
        /// empty value back into Guid.Empty.
        /// </summary>
        private static void WriteItemId([NotNull] ICmSerializationTarget target, [NotNull] string tagName, Guid itemId)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            if (tagName == null)
                throw new ArgumentNullException("tagName");
            // Runs after the null check, so in practice it rejects only the empty string.
            if (string.IsNullOrEmpty(tagName))
                throw new ArgumentException("tagName must be a valid tag name.");

            string itemIdString = null;
            if (itemId != Guid.Empty)
                itemIdString = itemId.ToString();

            target.WriteString(tagName, itemIdString);
        }

        /// <summary>
        /// Returns Guid.Empty in three cases: the tag is not found, its value is null or empty, or
        /// Guid.TryParse fails. A malformed ID is therefore dropped without an error.
        /// </summary>
        private static Guid ReadItemId([NotNull] ICmSerializationSource source, [NotNull] string tagName)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (tagName == null)
                throw new ArgumentNullException("tagName");
            if (string.IsNullOrEmpty(tagName))
                throw new ArgumentException("tagName must be a valid tag name.");

            string val;
            if (!source.ReadString(tagName, out val, false) || string.IsNullOrEmpty(val))
                return Guid.Empty;

            Guid newVal;
            if (!Guid.TryParse(val, out newVal))
            {
                return Guid.Empty;
            }

            return newVal;
        }

        #endregion

        #region for serialization support

        /// <summary>
        /// Cache for GetKnownTypes, built on the first call and reused after that.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Returns CustomFormula and NotificationSettings, the types held by members of this class,
        /// as the extra types for the data contract.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
                s_KnownTypeList = new List<Type>
                {
                    typeof (CustomFormula),
                    typeof(NotificationSettings),
                };

            return s_KnownTypeList;
        }

        #endregion
    }
}
