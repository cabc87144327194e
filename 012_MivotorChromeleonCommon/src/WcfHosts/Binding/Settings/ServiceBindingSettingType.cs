/*
 * Internal list of service kinds that have binding settings, numbered explicitly 0 to 4.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    internal enum ServiceBindingSettingType
    {
        DataService = 0,
        LegacyRawFileServer = 1,
        RawFileServer = 2,
        Scheduler = 3,
        DataProcessingService = 4
    }
}
