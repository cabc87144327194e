/*
 * Holds serializable records of per-instrument sequence settings, a list that stores them, and
 * saved window layout. HistoryCollection is a list of SequenceConfigurationHistory records, and
 * Find picks one out by the key made of instrument name, instrument server name and inject device
 * name, ignoring case. The CmDataContract and CmDataMember attributes mark what gets serialized,
 * each member under a fixed name. HistoryCollection also names GetKnownTypes, which builds a
 * one-entry type list the first time it is called and keeps it. ViewSettings holds window size,
 * position and group-bar state, with its attributes placed on properties rather than on fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.VisualComponents
{
    #region HistoryCollection class...
    /// <summary>
    /// The KnownTypes string must match the name of the private static method GetKnownTypes below,
    /// so renaming that method means changing this string as well.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class HistoryCollection : List<SequenceConfigurationHistory>
    {
        public const String HistoryItemId = "SequenceConfigurationHistory";
        /// <summary>
        /// Shared by all instances and null until GetKnownTypes first runs.
        /// </summary>
        static List<Type> m_KnownTypeList = null;

        /// <summary>
        /// Returns a history item for a particular instrument and inject device, or null if there isn't one.
        /// </summary>
        public SequenceConfigurationHistory Find(String instrumentName, String instrumentServerName, String injectDeviceName)
        {
            // Stays null when nothing matches, including on an empty list, so callers must check
            // for null.
            SequenceConfigurationHistory historyItem = null;
            // Linear scan in list order that stops at the first hit, so if two records share the
            // same key, the later one is never returned.
            foreach (SequenceConfigurationHistory itemCheck in this)
            {
                // The static String.Equals treats two nulls as equal and null against text as
                // unequal. For example, a record with "LC1", "Srv", "Sampler" matches Find("lc1",
                // "SRV", "sampler").
                if (String.Equals(itemCheck.InstrumentName, instrumentName, StringComparison.InvariantCultureIgnoreCase)
                    && String.Equals(itemCheck.InstrumentServerName, instrumentServerName, StringComparison.InvariantCultureIgnoreCase)
                    && String.Equals(itemCheck.InjectDeviceName, injectDeviceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    historyItem = itemCheck;
                    break;
                }
            }
            return historyItem;
        }

        /// <summary>
        /// Later calls return the same cached list object, not a copy, so anything added to the
        /// returned list is seen by every later caller.
        /// </summary>
        static private IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(SequenceConfigurationHistory));
            }
            return m_KnownTypeList;
        }
    }
    #endregion /HistoryCollection

    #region SequenceConfigurationHistory class...
    /// <summary>
    /// Serialized through its private fields, so the public properties below do no checking of
    /// their own.
    /// </summary>
    [CmDataContract]
    public class SequenceConfigurationHistory
    {
        /// <summary>
        /// Each field is serialized under its MemberName string, not its field name, so renaming a
        /// field leaves that key unchanged.
        /// </summary>
        [CmDataMember(MemberName = "InstrumentServerName")]
        private String m_InstrumentServerName;
        [CmDataMember(MemberName = "InstrumentName")]
        private String m_InstrumentName;
        [CmDataMember(MemberName = "SampleName")]
        private String m_SampleName;
        /// <summary>
        /// No range check is made here or in the properties, so zero or negative counts are stored
        /// as given.
        /// </summary>
        [CmDataMember(MemberName = "NumberOfVials")]
        private int m_NumberOfVials;
        [CmDataMember(MemberName = "InjectionsPerVial")]
        private int m_InjectionsPerVial;
        [CmDataMember(MemberName = "StartPosition")]
        private String m_StartPosition;
        [CmDataMember(MemberName = "InjectionVolume")]
        private double m_InjectionVolume;
        [CmDataMember(MemberName = "InstrumentMethod")]
        private String m_InstrumentMethod;
        [CmDataMember(MemberName = "ProcessingMethod")]
        private String m_ProcessingMethod;
        [CmDataMember(MemberName = "PreferredReport")]
        private String m_PreferredReport;
        [CmDataMember(MemberName = "PreferredChannel")]
        private String m_PreferredChannel;
        [CmDataMember(MemberName = "SequenceName")]
        private String m_SequenceName;
        [CmDataMember(MemberName = "SequenceTitle")]
        private String m_SequenceTitle;
        [CmDataMember(MemberName = "SequenceLocation")]
        private String m_SequenceLocation;
        [CmDataMember(MemberName = "InjectDeviceName")]
        private String m_InjectDeviceName;
        [CmDataMember(MemberName = "PresentationLayout")]
        private String m_PresentationLayout;

        /// <summary>
        /// These three properties form the lookup key used by HistoryCollection.Find, and null
        /// values are accepted.
        /// </summary>
        public String InjectDeviceName
        {
            get { return m_InjectDeviceName; }
            set { m_InjectDeviceName = value; }
        }

        public String InstrumentServerName
        {
            get { return m_InstrumentServerName; }
            set { m_InstrumentServerName = value; }
        }

        public String InstrumentName
        {
            get { return m_InstrumentName; }
            set { m_InstrumentName = value; }
        }

        public String SampleName
        {
            get { return m_SampleName; }
            set { m_SampleName = value; }
        }

        public int NumberOfVials
        {
            get { return m_NumberOfVials; }
            set { m_NumberOfVials = value; }
        }

        public int InjectionsPerVial
        {
            get { return m_InjectionsPerVial; }
            set { m_InjectionsPerVial = value; }
        }

        public String StartPosition
        {
            get { return m_StartPosition; }
            set { m_StartPosition = value; }
        }

        public double InjectionVolume
        {
            get { return m_InjectionVolume; }
            set { m_InjectionVolume = value; }
        }

        public String InstrumentMethod
        {
            get { return m_InstrumentMethod; }
            set { m_InstrumentMethod = value; }
        }

        public String ProcessingMethod
        {
            get { return m_ProcessingMethod; }
            set { m_ProcessingMethod = value; }
        }

        public String PreferredReport
        {
            get { return m_PreferredReport; }
            set { m_PreferredReport = value; }
        }

        public String PresentationLayout
        {
            get { return m_PresentationLayout; }
            set { m_PresentationLayout = value; }
        }

        public String PreferredChannel
        {
            get { return m_PreferredChannel; }
            set { m_PreferredChannel = value; }
        }

        public String SequenceName
        {
            get { return m_SequenceName; }
            set { m_SequenceName = value; }
        }

        public String SequenceTitle
        {
            get { return m_SequenceTitle; }
            set { m_SequenceTitle = value; }
        }

        public String SequenceLocation
        {
            get { return m_SequenceLocation; }
            set { m_SequenceLocation = value; }
        }
    }
    #endregion /SequenceConfigurationHistory

    #region ViewSettings class...
    /// <summary>
    /// Unlike SequenceConfigurationHistory, the attributes here sit on the properties, so the
    /// backing fields carry no serialization names of their own.
    /// </summary>
    [CmDataContract]
    class ViewSettings
    {
        /// <summary>
        /// Point and Size are structs, so a new instance starts at location 0,0 with a 0 by 0 size
        /// until they are set.
        /// </summary>
        private Point m_Location;
        private Size m_WindowSize;
        /// <summary>
        /// A new instance starts with the group bar expanded.
        /// </summary>
        private bool m_GroupBarCollapsed = false;
        private int m_GroupBarSplitterWidth;

        #region CmDataMembers
        [CmDataMember(MemberName = "WindowSize")]
        public Size WindowSize
        {
            get { return m_WindowSize; }
            set { m_WindowSize = value; }
        }

        [CmDataMember(MemberName = "Location")]
        public Point Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        [CmDataMember(MemberName = "GroupBarCollapsed")]
        public bool GroupBarCollapsed
        {
            get { return m_GroupBarCollapsed; }
            set { m_GroupBarCollapsed = value; }
        }

        [CmDataMember(MemberName = "GroupBarSplitterWidth")]
        public int GroupBarSplitterWidth
        {
            get { return m_GroupBarSplitterWidth; }
            set { m_GroupBarSplitterWidth = value; }
        }
        #endregion
    }
    #endregion
}
