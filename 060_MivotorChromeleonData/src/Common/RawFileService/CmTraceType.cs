namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Trace types of MS signal requests as the raw file service exchanges them (SignalSettings.TraceType): the
    /// numbers of the raw file library's trace types, which the server casts them to.
    /// </summary>
    public static class CmTraceType
    {
        public const int MultiMass = 0;
        public const int TotalIon = 1;
        public const int BasePeak = 2;
        public const int Single = 3;
    }

    /// <summary>
    /// Mass tolerance units as the raw file service exchanges them (CmMassOptions.ToleranceUnits): the numbers of
    /// the raw file library's tolerance units.
    /// </summary>
    public static class CmToleranceUnit
    {
        public const int AMU = 0;
        public const int MMU = 1;
        public const int PPM = 2;
    }
}
