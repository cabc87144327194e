namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// The Creation information item 
    /// </summary>
    internal class CreationInfoItem : ICreationInfoItem
    {
        /// <summary>
        /// Both fields are set only in the constructor, so an item cannot change after it is
        /// created.
        /// </summary>
        private string m_CreationInfo;
        private CreationLogLevel m_Level;

        /// <summary>
        /// Constructor for the Creation information item - sets the fields 
        /// </summary>
        /// <param name="info">Creation information</param>
        /// <param name="level">Creation information log level</param>
        public CreationInfoItem(string info, CreationLogLevel level)
        {
            m_Level = level;
            m_CreationInfo = info;
        }

        /// <summary>
        /// Gets the creation information
        /// </summary>
        public string CreationInfo
        {
            get { return m_CreationInfo; }
        }

        /// <summary>
        /// Gets the creation information log level of an item
        /// </summary>
        public CreationLogLevel Level
        {
            get { return m_Level; }
        }
    }
}
