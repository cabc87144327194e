namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// The kind of autosampler configured. RSH is the default (0) and the only kind with the full
    /// set of preparation modes; callers also name it TriPlus and TriPlusII. Every other kind is
    /// the 100 LS liquid sampler.
    /// </summary>
    public enum eTriPlusType
    {
        RSH = 0,
        TriPlus = RSH,
        TriPlusII = RSH,
        TriPlus100 = 1,
    }
}
