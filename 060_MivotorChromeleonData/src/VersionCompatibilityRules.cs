using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Storage;

namespace Mivotor.Chromeleon.Data
{
    internal class VersionCompatibilityRules
    {
        private static readonly VersionCompatibilityRules s_Current = new VersionCompatibilityRules(new VersionCompatibilityRule[] {
            // Application => Item versions

            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow_7_2,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SequenceDefinition,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.SequenceDefinition,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SequenceDefinition,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow_7_2,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Sequence,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.Sequence,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Sequence,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow,
                                         SchemaVersions.VersionWithSingleInjectionWorkflow_7_2,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),

            new VersionCompatibilityRule(ItemTypeId.SubFolder,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.Sequence,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.DataSourceHost,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ProcessingMethod,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.InstrumentMethod,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ReportDefinition,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.SpectraLibrary,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.LibrarySpectrum,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.Signal,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ReferenceSpectrum,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.Procedure,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.SequenceDefinition,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.SequenceLayout,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.AssociatedFile,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ProcedureSample,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.DataPresentationLayout,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.SpectralField,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.InjectionQuery,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ElectronicReport,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.ElectronicInjectionReport,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),
            new VersionCompatibilityRule(ItemTypeId.MSRawItem,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),

            // Application and Items are compatible

            new VersionCompatibilityRule(ItemTypeId.SubFolder,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Sequence,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.DataSourceHost,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ProcessingMethod,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.InstrumentMethod,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ReportDefinition,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SpectraLibrary,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.LibrarySpectrum,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Signal,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ReferenceSpectrum,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.Procedure,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SequenceDefinition,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SequenceLayout,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.AssociatedFile,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ProcedureSample,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.DataPresentationLayout,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.SpectralField,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.InjectionQuery,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ElectronicReport,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.ElectronicInjectionReport,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),
            new VersionCompatibilityRule(ItemTypeId.MSRawItem,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),

            new VersionCompatibilityRule(ItemTypeId.Chromatogram,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.Chromatogram,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version72SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version72SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.DataSource,
                                         SchemaVersions.VersionWithDisabledPageLocks,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),

            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.Version72SR3Base,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.Version72SR3Base,
                                         SchemaVersions.Version72SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.Version72SR3Base,
                                         SchemaVersions.Version72SR3Base,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.All),

            new VersionCompatibilityRule(ItemTypeId.DataSource,
                                         SchemaVersions.RecentVersion,
                                         Brimerel.Chromeleon.ProductInfo.DataLayerVersion,
                                         VersionCompatibilityDirection.Backward,
                                         VersionCompatibilityOperations.All,
                                         "", fullReadCheckWritingSpanVersion: 1, checkCreating: true)

        },
        new VersionCompatibilityRule[] {


            new VersionCompatibilityRule(ItemTypeId.Chromatogram,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.Injection,
                                         SchemaVersions.VersionWithCacheData,
                                         SchemaVersions.Version71SR0,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.VersionWithUnversionedAdditionalItemData,
                                         SchemaVersions.VersionWithFixedApproveUserColumnName,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),

            new VersionCompatibilityRule(ItemTypeId.AuditTrail,
                                         SchemaVersions.Version72SR3Base,
                                         SchemaVersions.VersionWithFixedApproveUserColumnName,
                                         VersionCompatibilityDirection.Forward,
                                         VersionCompatibilityOperations.Read | VersionCompatibilityOperations.Write | VersionCompatibilityOperations.Delete),


        });

        /// <summary>
        /// Both rule sets are copied into new lists, so later changes to the caller's collections
        /// do not reach this instance, and the properties expose only a read-only view of those
        /// copies. An empty sequence is accepted and gives an empty rule set; only a null argument
        /// is rejected.
        /// </summary>
        public VersionCompatibilityRules(IEnumerable<VersionCompatibilityRule> applicationToItemRules,
                                         IEnumerable<VersionCompatibilityRule> schemaToItemRules)
        {
            // Both checks run before either list is built, so a null argument throws
            // ArgumentNullException and never leaves an instance with only one of the two rule
            // sets filled in.
            if (applicationToItemRules == null)
            {
                throw new ArgumentNullException("applicationToItemRules");
            }
            if (schemaToItemRules == null)
            {
                throw new ArgumentNullException("schemaToItemRules");
            }
            ApplicationToItemRules = new List<VersionCompatibilityRule>(applicationToItemRules);
            SchemaToItemRules = new List<VersionCompatibilityRule>(schemaToItemRules);
        }

        /// <summary>
        /// Rules for the application's version against the version stored with an item, in
        /// declaration order. The setter is private and only the constructor assigns it, so the
        /// collection never changes after construction.
        /// </summary>
        public IReadOnlyCollection<VersionCompatibilityRule> ApplicationToItemRules { get; private set; }

        /// <summary>
        /// Rules for the database schema version against the item version, in declaration order.
        /// The setter is private and only the constructor assigns it, so after construction it is
        /// never replaced and stays separate from ApplicationToItemRules.
        /// </summary>
        public IReadOnlyCollection<VersionCompatibilityRule> SchemaToItemRules { get; private set; }

        /// <summary>
        /// Shared instance built once from the static tables above, when the class is first used.
        /// Every caller gets the same object, and since neither rule list can be replaced after
        /// construction, all readers see the same rules for the lifetime of the process.
        /// </summary>
        public static VersionCompatibilityRules Current { get { return s_Current; } }
    }
}
