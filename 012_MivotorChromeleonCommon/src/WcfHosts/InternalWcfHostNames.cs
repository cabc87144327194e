/*
 * Names the internal WCF hosts; LegacyRawFileServer is 0 and the rest count up implicitly to 6.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
    public enum InternalWcfHostNames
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
