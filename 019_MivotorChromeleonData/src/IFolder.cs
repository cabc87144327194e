using Mivotor.Chromeleon.Common.UserManagement.AccessControl;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implements a database item used to group child items.
    /// A folder can contain sequences, folders, report definitions, instrument methods etc.
    /// </summary>
    public interface IFolder : ISecurableItem, IParentItem, ISecurableObject
    {
        /// <summary>
        /// Gets child folders.
        /// </summary>
        IFolderList Folders { get; }

        /// <summary>
        /// Gets child sequences.
        /// </summary>
        ISequenceList Sequences { get; }

        /// <summary>
        /// Gets immediate child injection query data items.
        /// </summary>
        /// <seealso cref="IInjectionQueryDataItem"/>
        IInjectionQueryDataItemList InjectionQueryDataItems { get; }

        /// <summary>
        /// Gets immediate child processing methods.
        /// </summary>
        IProcessingMethodList ProcessingMethods { get; }

        /// <summary>
        /// Gets immediate child instrument methods.
        /// </summary>
        IInstrumentMethodList InstrumentMethods { get; }

        /// <summary>
        /// Gets immediate child report definitions.
        /// </summary>
        /// <seealso cref="IReportDefinition"/>
        IReportDefinitionList ReportDefinitions { get; }
        
        /// <summary>
        /// Gets immediate child data presentation layouts.
        /// </summary>
        IDataPresentationLayoutList DataPresentationLayouts { get; }

        /// <summary>
        /// Gets the spectra libraries.
        /// </summary>
        ISpectraLibraryList SpectraLibraries { get; }

        /// <summary>
        /// Gets the immediate child instrument audit trails.
        /// </summary>
        IAuditTrailList InstrumentAuditTrails { get; }

        /// <summary>
        /// Gets the associated files.
        /// </summary>
        IAssociatedFileList AssociatedFiles { get; }

        /// <summary>
        /// Gets the electronic signature workflow ReportScheme's.
        /// </summary>
        IElectronicReportList ElectronicReports { get; }
    }
}
