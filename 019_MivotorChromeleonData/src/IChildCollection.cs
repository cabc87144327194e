/*
 * Gives the children of a data item both as one IList of IDataItem and as a typed list for each
 * kind of child. A single child is addressed by the combination of name, System.Type and
 * ParentChildRelationType.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	public interface IChildCollection: IList<IDataItem>
	{
		/// <summary>
		/// Finds a child by name, type and relation together; Contains, Remove and TryGetValue take
		/// the same three keys.
		/// </summary>
		IDataItem this[string name, System.Type type, ParentChildRelationType relationType]
		{
			get;
		}

		bool Contains(string name, System.Type type, ParentChildRelationType relationType);
		bool Remove(string name, System.Type type, ParentChildRelationType relationType);
		bool TryGetValue(string name, System.Type type, ParentChildRelationType relationType, out IDataItem item);
		/// <summary>
		/// Each property from here on returns the children of one kind, such as data source hosts,
		/// folders, sequences or injections, as its own typed list.
		/// </summary>
		IDataSourceHostList DataSourceHosts { get; }
		IDataSourceList DataSources { get; }
		IFolderList Folders { get; }
		ISequenceList Sequences { get; }
		IInjectionList Injections { get; }
		IInjectionQueryDataItemList InjectionQueryDataItems { get; }
		IProcedureSampleList ProcedureSamples { get; }
		IProcessingMethodList ProcessingMethods { get; }
		IInstrumentMethodList InstrumentMethods { get; }
		IReportDefinitionList ReportDefinitions { get; }
		IDataPresentationLayoutList DataPresentationLayouts { get; }
		ISpectraLibraryList SpectraLibraries { get; }
		IReferenceSpectraList ReferenceSpectra { get; }
		ILibrarySpectraList LibrarySpectra { get; }
		ISignalList Signals { get; }
		IAuditTrailList AuditTrails { get; }
		ISpectralFieldList SpectralFields { get; }
		IMSRawItemList MSRawItems { get; }
		IChromatogramList Chromatograms { get; }
		ISequenceDefinitionList SequenceDefinitions { get; }
		ISequenceLayoutList SequenceLayouts { get; }
		IAssociatedFileList AssociatedFiles { get; }
		IProcedureList Procedures { get; }
		IElectronicReportList ElectronicReports { get; }
		IElectronicInjectionReportList InjectionReports { get; }
		ICustomRawItemList CustomRawItems { get; }
	}
}
