//
// This is a direct implementation of the IObjLocation interface.
//

using CM6SDKLib;


namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Identifies a location only by its moniker string; equality and hashing use that string
    /// alone, so two instances built from the same moniker compare equal.
    /// </summary>
    internal struct DirectObjLocation : IObjLocation
    {
        private string m_Moniker;

        public string Moniker
        {
            get { return m_Moniker; }
        }

        /// <summary>
        /// Only the moniker string is kept, not the SDK object passed in.
        /// </summary>
        public DirectObjLocation(CmObjLocation objLocation)
        {
            m_Moniker = objLocation.Moniker;
        }

        public DirectObjLocation(string moniker)
        {
            m_Moniker = moniker;
        }

        /// <summary>
        /// Each call asks the shared SDK instance for a new CmObjLocation built from the stored
        /// moniker.
        /// </summary>
        public CmObjLocation CreateCmObjLocation()
        {
            return CreateCmObjLocation(Moniker);
        }

        public override int GetHashCode()
        {
            return Moniker.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj is DirectObjLocation)
            {
                // string.Equals(string) is ordinal and case-sensitive; any other type, including
                // ElectronicInjectionReportObjLocation, compares unequal.
                isEqual = ((DirectObjLocation)obj).Moniker.Equals(Moniker);
            }
            return isEqual;
        }

        public static bool operator==(DirectObjLocation a, DirectObjLocation b)
        {
            // Both operators box the right operand and defer to Equals, so they follow the same
            // moniker-only rule.
            return a.Equals(b);
        }

        public static bool operator!=(DirectObjLocation a, DirectObjLocation b)
        {
            return !a.Equals(b);
        }

        public static CmObjLocation CreateCmObjLocation(string moniker)
        {
            return SharedCmInt.Instance.CreateObjLocationFromMoniker(moniker);
        }
    }


    //
    // A CmObjLocation object is created temporarily to access the injection data.
    // We do not want to keep it alive, because ObjLocation sounds to be the link
    // between the client and the CDS, forcing the CDS to lock everything else.
    //

    internal struct ElectronicInjectionReportObjLocation : IObjLocation
    {
        /// <summary>
        /// Calling this() is required because a struct's auto-properties must be definitely
        /// assigned before their setters can be used in the constructor.
        /// </summary>
        public ElectronicInjectionReportObjLocation(
            CmObjLocation directory,
            int injectionRelativeId,
            int injectionIndex,
            int index):this()
        {
            // Only the directory's moniker is kept; CreateCmObjLocation rebuilds from it alone, so
            // the returned object carries none of the three injection numbers.
            Moniker = directory.Moniker;
            InjectionRelativeId = injectionRelativeId;
            InjectionIndex = injectionIndex;
            Index = index;
        }

        public string Moniker { get; private set; }

        public int InjectionRelativeId { get; private set; }

        public int InjectionIndex { get; private set; }
        
        public int Index { get; private set; }

        public CmObjLocation CreateCmObjLocation()
        {
            return SharedCmInt.Instance.CreateObjLocationFromMoniker(Moniker);
        }

        public override int GetHashCode()
        {
            // InjectionIndex is left out here and in Equals, so locations differing only in it are
            // equal. Because an int hashes to itself, Index 5 with InjectionRelativeId 5 cancels
            // to the moniker's hash alone.
            return (Moniker.GetHashCode() ^ Index.GetHashCode() ^ InjectionRelativeId.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj is ElectronicInjectionReportObjLocation)
            {
                var other = (ElectronicInjectionReportObjLocation)obj;
                isEqual = ((other.Index == Index) && (other.InjectionRelativeId == InjectionRelativeId)
                        && Moniker.Equals(other.Moniker));
            }
            return isEqual;
        }

        public static bool operator==(ElectronicInjectionReportObjLocation a, ElectronicInjectionReportObjLocation b)
        {
            return a.Equals(b);
        }

        public static bool operator!=(ElectronicInjectionReportObjLocation a, ElectronicInjectionReportObjLocation b)
        {
            return !a.Equals(b);
        }
    }

}
