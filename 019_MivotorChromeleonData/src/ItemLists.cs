using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    // The typed child lists the data interfaces hand out; the data parts implement them.

    public interface IAssociatedInstrumentList
    {
    }

    public interface IAuditTrailList
    {
    }

    public interface IBaselineList
    {
    }

    public interface IChromatogramList
    {
    }

    public interface ICustomRawItemList
    {
    }

    public interface IDataPresentationLayoutList
    {
    }

    public interface IDataSourceHostList
    {
    }

    public interface IDataSourceList
    {
    }

    public interface IElectronicInjectionReportList
    {
    }

    public interface IElectronicReportList
    {
    }

    public interface IFolderList
    {
    }

    public interface IInjectionQueryDataItemList
    {
    }

    public interface IInstrumentMethodList
    {
    }

    public interface ILibrarySpectraList
    {
    }

    public interface IMassTraceSettingsList : IList<IMassTraceSettings>
    {
    }

    public interface IMSRawItemList
    {
    }

    public interface IProcedureList
    {
    }

    public interface IProcessingMethodList
    {
    }

    public interface IReferenceSpectraList
    {
    }

    public interface IReportDefinitionList
    {
    }

    public interface ISequenceDefinitionList
    {
    }

    public interface ISequenceLayoutList
    {
    }

    public interface ISequenceList
    {
    }

    public interface ISignalList : IItemList<ISignal>
    {
    }

    public interface ISpectralFieldList
    {
    }

    public interface ISpectraLibraryList
    {
    }
}
