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
        AuditTrail,
        AuditTrailDataVaultManagement,
        AuditTrailDiscovery,
        AuditTrailEWorkflowTags,
        AuditTrailGlobalPolicies,
        AuditTrailInstrumentConfiguration,
        AuditTrailOrgUnitSummary,
        AuditTrailStation,
        AuditTrailUserManagement,
        /// <summary>The logon history (logons and logoffs of users).</summary>
        LOGON_HISTORY,
        /// <summary>The records of the user management's audit trail slots.</summary>
        UM_SLOT_LOG,
        /// <summary>The users of the user database (the admin console's user list).</summary>
        ControlPageTable,
        /// <summary>The roles of the user database.</summary>
        UserRoleDetails,
        /// <summary>The access groups of the user database.</summary>
        AccessGroupList,
    }

    /// <summary>The file format a report is written in.</summary>
    public enum ReportFormat
    {
        Html,
        Rtf,
        /// <summary>An XML document: the header fields and the records, each cell an element.</summary>
        Xml,
        /// <summary>A PDF document, printed on the PDF converter printer.</summary>
        Pdf,
    }

    /// <summary>What a report of differences holds.</summary>
    public enum DiffOption
    {
        /// <summary>What the report's kind shows by default.</summary>
        UseDefaultOptions,
        /// <summary>Every entity, also those no other one refers to.</summary>
        UnreferencedEntities,
        /// <summary>Only the changes of the versions combined, without the unchanged parts.</summary>
        OnlyCombinedChanges,
        /// <summary>Every column of the grid, also the hidden ones.</summary>
        AllColumns,
    }
}
