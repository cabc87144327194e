/*
 * Declares a typed list interface for each kind of child collection the data interfaces expose, so
 * members can return a named list type instead of a generic one. Most of these add nothing to
 * IItemList of their element type. The exceptions are the associated instruments, which use
 * ISimpleItemList, the baselines, which use a read-only list with IndexOf, and the mass trace
 * settings, which use a plain IList with its own change event.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    // The typed child lists the data interfaces hand out; the data parts implement them.

    public interface IAssociatedInstrumentList : ISimpleItemList<IAssociatedInstrument>
    {
    }

    public interface IAuditTrailList : IItemList<IAuditTrail>
    {
    }

    /// <summary>The baselines of a chromatogram, in time order.</summary>
    public interface IBaselineList : IReadOnlyList<IBaseline>
    {
        /// <summary>
        /// Gives the baseline's position in the time-ordered list, for use as an index into this
        /// same list.
        /// </summary>
        int IndexOf(IBaseline baseline);
    }

    public interface IChromatogramList : IItemList<IChromatogram>
    {
    }

    public interface ICustomRawItemList : IItemList<ICustomRawItem>
    {
    }

    public interface IDataPresentationLayoutList : IItemList<IDataPresentationLayout>
    {
    }

    public interface IDataSourceHostList : IItemList<IDataSourceHost>
    {
    }

    public interface IDataSourceList : IItemList<IDataSource>
    {
    }

    public interface IElectronicInjectionReportList : IItemList<IElectronicInjectionReport>
    {
    }

    public interface IElectronicReportList : IItemList<IElectronicReport>
    {
    }

    public interface IFolderList : IItemList<ISubFolder>
    {
    }

    public interface IInjectionQueryDataItemList : IItemList<IInjectionQueryDataItem>
    {
    }

    public interface IInstrumentMethodList : IItemList<IInstrumentMethod>
    {
    }

    public interface ILibrarySpectraList : IItemList<ILibrarySpectrum>
    {
    }

    /// <summary>
    /// A plain IList, so settings are added and removed through the standard list members.
    /// ListChanged is declared here because IList itself raises no change events.
    /// </summary>
    public interface IMassTraceSettingsList : IList<IMassTraceSettings>
    {
        /// <summary>Tells of the settings added, removed or changed.</summary>
        event System.ComponentModel.ListChangedEventHandler ListChanged;
    }

    public interface IMSRawItemList : IItemList<IMSRawItem>
    {
    }

    public interface IProcedureList : IItemList<IProcedure>
    {
    }

    public interface IProcessingMethodList : IItemList<IProcessingMethod>
    {
    }

    public interface IReferenceSpectraList : IItemList<IReferenceSpectrum>
    {
    }

    public interface IReportDefinitionList : IItemList<IReportDefinition>
    {
    }

    public interface ISequenceDefinitionList : IItemList<ISequenceDefinition>
    {
    }

    public interface ISequenceLayoutList : IItemList<ISequenceLayout>
    {
    }

    public interface ISequenceList : IItemList<ISequence>
    {
    }

    public interface ISignalList : IItemList<ISignal>
    {
    }

    public interface ISpectralFieldList : IItemList<ISpectralField>
    {
    }

    public interface ISpectraLibraryList : IItemList<ISpectraLibrary>
    {
    }
}
