/*
 * Mutable implementation of ISequenceCreationResult: callers set Successful and append info items,
 * and CreationInfo exposes them in the order they were added.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal class SequenceCreationResult : ISequenceCreationResult
    {
        #region Members
        private List<ICreationInfoItem> m_InfoList = new List<ICreationInfoItem>();
        #endregion

        #region Properties

        public bool Successful
        {
            get;
            set;
        }
        
        /// <summary>
        /// Returns the backing list itself, not a copy.
        /// </summary>
        public IEnumerable<ICreationInfoItem> CreationInfo { get { return m_InfoList; } }
        
        #endregion

        #region Methods

        public void AddCreationInfo(ICreationInfoItem info)
        {
            m_InfoList.Add(info);
        }
        
        #endregion
    }
}
