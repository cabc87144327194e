using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implements the minimal amount of properties/methods required to initialize an AdapterBase object.
    /// </summary>
    internal sealed class SimpleDataItemInfo : IDataItemInfo
    {
        private readonly Guid m_Id;
        private readonly string m_Name;

        /// <summary>
        /// Both values are stored as given; a null name is not rejected.
        /// </summary>
        public SimpleDataItemInfo(Guid id, string name)
        {
            m_Id = id;
            m_Name = name;
        }

        public Guid Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Read-only; the id and name cannot change after construction.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }
    }
}
