namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Only the first value is explicit; inserting a member renumbers every later one.
    /// </summary>
    internal enum InternalWcfHostNames
    {
        LegacyRawFileServer = 0,
        RawFileServer,
        TxpExectionService,
        TxpCreationService,
        DataServiceService,
        SchedulerService,
        DataProcessingService
    }
}
