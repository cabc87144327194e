namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    using System;
    using CM6SDKLib;
    using Mivotor.Chromeleon.RawData;


    /// <summary>
    /// A structure to identify the CM6 object location for a given spectral field
    /// </summary>
    internal struct LibraryToSpectralFieldObjLocation : IObjLocation
    {
        /// <summary>
        /// Location of Sequence CM6 object containing the spectral data
        /// </summary>
        public string SequenceMoniker { get; private set; }

        /// <summary>
        /// Injection identifier (relative to containing Sequence object) of the injection
        /// containing the spectral data.
        /// </summary>
        public int InjectionRelativeId { get; private set; }

        /// <summary>
        /// The detector type that stores spectral information.
        /// </summary>
        public DetectorType FieldType { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryToSpectralFieldObjLocation"/> struct
        /// </summary>
        /// <param name="sequenceMoniker">The CM6 object locator</param>
        /// <param name="injectionRelativeId">The injection identifier</param>
        /// <param name="fieldType">The detector type that stores spectral information</param>
        public LibraryToSpectralFieldObjLocation(string sequenceMoniker, int injectionRelativeId, DetectorType fieldType)
            : this()
        {
            // An empty moniker is rejected too, although the exception type names only null.
            if (string.IsNullOrEmpty(sequenceMoniker))
            {
                throw new ArgumentNullException("sequenceMoniker");
            }

            // The parameterless this() call is required before assigning auto-properties in a
            // struct constructor.
            SequenceMoniker = sequenceMoniker;
            FieldType = fieldType;
            InjectionRelativeId = injectionRelativeId;
        }

        #region Object Overrides & Operators

        /// <summary>
        /// See <see cref="System.Object.GetHashCode"/>
        /// </summary>
        /// <returns>The hash code for this instance</returns>
        public override int GetHashCode()
        {
            // XOR makes the hash order-insensitive, so equal field values always give equal
            // hashes, consistent with Equals. A default(struct) instance has a null moniker and
            // throws here.
            return SequenceMoniker.GetHashCode() ^ FieldType.GetHashCode() ^ InjectionRelativeId.GetHashCode();
        }

        /// <summary>
        /// See <see cref="System.Object.Equals(System.Object)"/>
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>True if considered equal</returns>
        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj is LibraryToSpectralFieldObjLocation)
            {
                LibraryToSpectralFieldObjLocation locator = (LibraryToSpectralFieldObjLocation)obj;
                // The moniker is compared ordinally and case-sensitively, so monikers differing
                // only in case count as distinct locations.
                result = locator.InjectionRelativeId == InjectionRelativeId
                    && locator.SequenceMoniker.Equals(SequenceMoniker)
                    && locator.FieldType == FieldType;
            }

            return result;
        }

        /// <summary>
        /// Object equality operator
        /// </summary>
        /// <param name="a">First object to compare</param>
        /// <param name="b">Second object to compare</param>
        /// <returns>True if considered equal</returns>
        public static bool operator ==(LibraryToSpectralFieldObjLocation a, LibraryToSpectralFieldObjLocation b)
        {
            // Structs cannot be null, so both operators delegate directly to Equals without null
            // checks.
            return a.Equals(b);
        }

        /// <summary>
        /// Object equality operator
        /// </summary>
        /// <param name="a">First object to compare</param>
        /// <param name="b">Second object to compare</param>
        /// <returns>False if considered equal</returns>
        public static bool operator !=(LibraryToSpectralFieldObjLocation a, LibraryToSpectralFieldObjLocation b)
        {
            return !a.Equals(b);
        }
        #endregion


        #region IObjLocation interface

        /// <summary>
        /// Function to yield a CM6 Object Locator that identifies the spectral field stored in the injection result.
        /// </summary>
        /// <remarks>
        /// Normally this will be a Sequence object locator. This is since there is no unique CM6 Object that we can identify
        /// in the optimized database
        /// </remarks>
        /// <returns>CM6 Object locator for the field containing the spectral data</returns>
        public CmObjLocation CreateCmObjLocation()
        {
            // The spectral field has no object of its own, so the locator points at the containing
            // sequence; the reader must then find the injection by InjectionRelativeId and
            // FieldType.
            return this.CreateSequenceCmObjLocation();
        }

        /// <summary>
        /// Function to yield a CM6 Object Locator that identifies the containing Sequence object storing the spectral field.
        /// </summary>
        /// <remarks>
        /// This object locator identifies the containing sequence object. The data must
        /// be extracted from the injection result contained in the sequence object.
        /// </remarks>
        /// <returns>CM6 Object locator for the field containing the spectral data</returns>
        public CmObjLocation CreateSequenceCmObjLocation()
        {
            return DirectObjLocation.CreateCmObjLocation(this.SequenceMoniker);
        }

        #endregion
    }
}
