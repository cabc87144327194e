using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    /// <summary>
    /// Class representing data location used when putting data to chromatogram cache.
    /// </summary>
    internal sealed class CacheDataLocation
    {
        private static CacheDataLocation s_Chromatogram;
        private static CacheDataLocation s_None;

        private readonly CacheDataLocationType m_Type;
        /// <summary>
        /// Null for the shared Chromatogram and NotCached instances; set only for injection
        /// locations.
        /// </summary>
        private readonly Injection m_Injection;

        private CacheDataLocation(CacheDataLocationType type, Injection injection)
        {
            m_Type = type;
            m_Injection = injection;
        }

        /// <summary>
        /// Creates instance of cache data location ponting to Injection data.
        /// </summary>
        /// <param name="injection">Injection object where to put the data.</param>
        /// <returns>Cache data location ponting to the provided injection.</returns>
        public static CacheDataLocation CreateInjectionCacheDataLocation(Injection injection)
        {
            // Only injection locations may carry an injection, so a null here is rejected rather
            // than producing a location equal to neither shared instance.
            if (injection == null)
                throw new System.ArgumentNullException("injection");

            return new CacheDataLocation(CacheDataLocationType.Injection, injection);
        }

        /// <summary>
        /// Gets data location pointing to chromatogram cache.
        /// </summary>
        public static CacheDataLocation Chromatogram
        {
            get
            {
                // Lazily created without a lock, so concurrent first calls can create separate
                // instances; equality compares type and injection, so callers should compare with
                // == or Equals rather than by reference.
                if (s_Chromatogram == null)
                    s_Chromatogram = new CacheDataLocation(CacheDataLocationType.Chromatogram, null);

                return s_Chromatogram;
            }
        }

        /// <summary>
        /// Gets data location pointing to unknown (wildcard) location.
        /// </summary>
        public static CacheDataLocation NotCached
        {
            get
            {
                // Same lazy creation as Chromatogram, with the same need to compare by value.
                if (s_None == null)
                    s_None = new CacheDataLocation(CacheDataLocationType.None, null);

                return s_None;
            }
        }

        /// <summary>
        /// Gets cache location type.
        /// </summary>
        public CacheDataLocationType Type
        {
            get { return m_Type; }
        }

        /// <summary>
        /// Gets the injection object where to put the data.
        /// </summary>
        public Injection Injection
        {
            get { return m_Injection; }
        }

        /// <summary>
        /// Returns hash code for this cache data location.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Adding the injection hash to the type hash keeps equal locations hashing equal,
            // since Equals compares exactly these two fields.
            return m_Type.GetHashCode() + (m_Injection != null ? m_Injection.GetHashCode() : 0);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">Object to compare with the current object.</param>
        /// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            CacheDataLocation that = obj as CacheDataLocation;
            // The injection is compared with its == operator, so two injection locations are equal
            // only when that operator holds for their injections.
            return (that != null && that.Injection == Injection && that.Type == Type);
        }

        /// <summary>
        /// Equality operator implementation.
        /// </summary>
        /// <param name="location1">First cache data location to compare.</param>
        /// <param name="location2">Second cache data location to compare.</param>
        /// <returns>true if objects are equal; false otherwise.</returns>
        public static bool operator ==(CacheDataLocation location1, CacheDataLocation location2)
        {
            return Equals(location1, location2);
        }

        /// <summary>
        /// Inequallity operator implementation.
        /// </summary>
        /// <param name="location1">First cache data location to compare.</param>
        /// <param name="location2">Second cache data location to compare.</param>
        /// <returns>true if objects are not equal; false otherwise.</returns>
        public static bool operator !=(CacheDataLocation location1, CacheDataLocation location2)
        {
            return !Equals(location1, location2);
        }
    }
}
