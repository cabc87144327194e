namespace Mivotor.DiffModule.UI.Report
{
    /// <summary>What a report shows; its title is made from the name.</summary>
    public enum ReportType
    {
        DiscoveryManagerAllResources,
        DiscoveryManagerComputers,
        DiscoveryManagerConsoles,
        DiscoveryManagerDataServers,
        DiscoveryManagerDataVaults,
        DiscoveryManagerInstrumentControllers,
        DiscoveryManagerInstruments,
        DiscoveryManagerPrinters,
    }

    /// <summary>The file format a report is written in.</summary>
    public enum ReportFormat
    {
        Html,
        Rtf,
    }

    /// <summary>What a report of differences holds.</summary>
    public enum DiffOption
    {
        /// <summary>What the report's kind shows by default.</summary>
        UseDefaultOptions,
        /// <summary>Every entity, also those no other one refers to.</summary>
        UnreferencedEntities,
    }
}
