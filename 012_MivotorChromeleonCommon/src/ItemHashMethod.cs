namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Describes how to write object or value objects into the item hash.
    /// 
    /// Q: Why do we have this enumeration? Why not get the product version of the system?
    /// A: Because we could have the same method used by multiple product versions and we only
    /// want to have to support one codepath.  This is also true for bug fix releases where the
    /// method of computing the item hash hasn't changed.
    /// </summary>
    public enum ItemHashMethod
    {
        /// <summary>
        /// Values are serialized with stored hashes and must keep their numbers. A new method gets
        /// the next number, and MaxKnown must then be moved to it.
        /// </summary>
        Method_7_1_0_774 = 1,
        /// <summary>
        /// This method was shipped in 7.2.0-2884.
        /// Vial positions were not included in hash.
        /// </summary>
        Method_7_2_0_2884 = 2,
        /// <summary>
        /// This method was shipped in 7.2.3.
        /// </summary>
        Method_7_2_3 = 3,
        /// <summary>
        /// This method was shipped in 7.2.8.
        /// </summary>
        Method_7_2_8 = 4,
        /// <summary>
        /// This method was shipped in 7.2.10.
        /// </summary>
        Method_7_2_10 = 5,
        /// <summary>
        /// Method of the 7.2.10 monthly update a.
        /// </summary>
        Method_7_2_10_MUa = 6,
        /// <summary>
        /// Highest method this code can write and verify. NeedAtLeast compares against methods like
        /// this one, so leaving MaxKnown unchanged after adding a value hides the new method.
        /// </summary>
        MaxKnown = Method_7_2_10_MUa,
        // Hash over the raw data blocks; the newest method a raw file server knows.
        DataBlocks = MaxKnown,
        // The names the data items use for the methods that brought their changes of the hash:
        // 7.2 (audit trails base64 from the raw file service, corrected inject time, offsets of
        // library dates, sample fields left out of the field hash), 7.2 SR3 (deflated audit
        // trails, former defaults in the sequence hash, layouts), 7.2.8 (custom audit trail entries).
        SqliteBase64 = Method_7_2_0_2884,
        Version2 = Method_7_2_0_2884,
        HashIncludesDateTimeOffset = Method_7_2_0_2884,
        ExcludeSomeSampleFields = Method_7_2_0_2884,
        SqliteDeflate = Method_7_2_3,
        ExcludeSomeSampleFieldsInSequenceHash = Method_7_2_3,
        v2_0 = Method_7_2_3,
        In4_1 = Method_7_2_8,
        // A sub-hash whose bytes do not depend on the method (e.g. the points of a signal).
        Explicit = MaxKnown,
        /// <summary>
        /// Lies outside the ordered range and is never a real method. Do not treat it as newer than
        /// MaxKnown.
        /// </summary>
        UnknownEnumValue = 999, // A value that should never be serialized by Chromeleon.  Used to verify that proto-buf objects are being made with the correct concrete types.

        /// <summary>
        /// Not a method of a stored hash: the hash that compares the audit trail entries of all versions of an item
        /// with each other to find duplicate versions (the object audit trail's entries hash only for it).
        /// </summary>
        CheckDuplicateVersionsInAll = 1000,

        // The hash methods since which the processing method objects hash their data as they do: 7.2 data, reference copies, objects that hash themselves in full, visible recalculation steps.
        V7_2 = Method_7_2_0_2884,
        ReferenceCopy = Method_7_2_3,
        IHashableAdvanced = Method_7_2_8,
        MethodWithVisibleIrc = Method_7_2_10
    }
}
