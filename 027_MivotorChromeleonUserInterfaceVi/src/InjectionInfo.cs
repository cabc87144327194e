using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    /// <summary>
    /// Contains properties for establishing an electronic injection report.
    /// </summary>
    [CmDataContract(SerializeDataMember = false, SerializeInherit = false)]
    public class InjectionInfo : ICmSerializable
    {
        #region Fields
        /// <summary>
        /// The injection type is stored as an int so it can be serialized with ReadInteger and
        /// WriteInteger.
        /// </summary>
        private int m_RelativeInjectionId;
        private string m_Name;
        private int m_InjectionType;
        private IList<string> m_SheetList;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Needed for serialization.
        /// </summary>
        private InjectionInfo()
        {
            //Do nothing
        }

        public InjectionInfo(IInjection injection, IEnumerable<SheetInfo> sheetInfoCollection)
            : this(injection.RelativeId, injection.Name, (SampleType)(int)injection.Type.Value, sheetInfoCollection)
        {
            //nothing special happens in here
        }

        public InjectionInfo(int relativeInjId, string injectionName, SampleType injType, IEnumerable<SheetInfo> sheetInfoCollection)
        {
            m_RelativeInjectionId = relativeInjId;
            m_Name = injectionName;
            m_InjectionType = (int)injType;
            List<string> sheetList = new List<string>();
            // Only sheet names are kept; the rest of each SheetInfo is dropped. An empty
            // collection gives an empty sheet list.
            foreach (SheetInfo sheetInfo in sheetInfoCollection)
            {
                sheetList.Add(sheetInfo.SheetName);
            }
            m_SheetList = sheetList;
        }
        #endregion Constructor

        #region Public Interface
        internal void UpdateSheetList(IList<string> sheetList)
        {
            // The caller's list is stored by reference, not copied.
            m_SheetList = sheetList;
        }

        /// <summary>
        /// Gets the RelativeInjectionId of the injection.
        /// </summary>
        public int RelativeInjectionId
        {
            get { return m_RelativeInjectionId; }
        }

        /// <summary>
        /// Gets the name of the injection.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Gets the injection type.
        /// </summary>
        public SampleType InjectionType
        {
            get { return (SampleType)m_InjectionType; }
        }

        /// <summary>
        /// Get the list of sheets of this injection.
        /// </summary>
        public IEnumerable<string> SheetList
        {
            get { return m_SheetList; }
        }

        /// <summary>
        /// Checks whether the injection contains a sheet with the specific name.
        /// </summary>
        /// <param name="sheetName">Name of the sheet.</param>
        /// <returns>True when the sheet list of this injection contains the sheet.</returns>
        public bool ContainsSheet(string sheetName)
        {
            // Comparison is by exact string equality, so sheet names are case-sensitive here.
            return m_SheetList.Contains(sheetName);
        }
        #endregion Public Interface

        #region ISerializable Members     
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            source.ReadInteger("RelativeInjectionId", ref m_RelativeInjectionId, true);
            source.ReadString("Name", out m_Name, true);
            source.ReadInteger("InjectionType", ref m_InjectionType, true);
            // The list is created before reading because ReadObject fills the passed instance;
            // when the optional SheetList entry is absent, the list stays empty instead of null.
            m_SheetList = new List<string>();
            source.ReadObject<IList<string>>("SheetList", m_SheetList, false);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteInteger("RelativeInjectionId", m_RelativeInjectionId);
            target.WriteString("Name", m_Name);
            target.WriteInteger("InjectionType", m_InjectionType);
            target.WriteObject("SheetList", m_SheetList);
        }
        #endregion ISerializable Members
    }
}
