using System;

namespace Mivotor.Chromeleon.Data {
    /// <summary>
    /// Initializer class used to set a minimum cached item count and an initial lifetime for the item type cache
    /// </summary>
    public class ItemTypeCacheSettings {
        private System.Type m_ClassType;
        private int m_MinimumCachedItemCount;
        private int m_InitialLifeTime;

        /// <summary>
        /// Both counts must be zero or more; a negative value throws ArgumentException before any
        /// field is set.
        /// </summary>
        public ItemTypeCacheSettings(System.Type classType, int minimumCachedItemCount, int initialLifeTime) {
            if (classType == null)
                throw new System.ArgumentNullException("classType");
            // Zero is allowed and means the cache need not keep any items of this type.
            if (minimumCachedItemCount < 0)
                throw new System.ArgumentException();
            if (initialLifeTime < 0)
                throw new System.ArgumentException();
            m_ClassType = classType;
            m_MinimumCachedItemCount = minimumCachedItemCount;
            m_InitialLifeTime = initialLifeTime;
        }

        public System.Type ClassType {
            get { return m_ClassType; }
        }

        /// <summary>
        /// The minimum instances the cache will try to keep in memory
        /// </summary>
        public int MinimumCachedItemCount {
            get { return m_MinimumCachedItemCount; }
            set { 
                // Same rule as the constructor, so the value can never become negative after
                // construction.
                if (value < 0) 
                    throw new System.ArgumentException();
                m_MinimumCachedItemCount = value;
            }
        }

        /// <summary>
        /// Initial lifetime of cached items of this type
        /// </summary>
        public int InitialLifeTime {
            get { return m_InitialLifeTime; }
            set { 
                // Zero is accepted here as in the constructor; only negative values are rejected.
                if (value < 0) 
                    throw new System.ArgumentException();
                m_InitialLifeTime = value;
            }
        }

        
    }
}
