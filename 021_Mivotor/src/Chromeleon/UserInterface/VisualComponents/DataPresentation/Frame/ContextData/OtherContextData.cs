using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Base class for other context classes that don't have a pre defined object model or method library defined.
    /// This could be subject to problems because many arguments are "object" which will be handles by runtime
    /// using reflection. The only benefit is type checking.
    /// </summary>
	public class OtherContextData : ContextDataBase
	{
        // Constants ----------------------------------------------------------
        public const string DATAID_INSTRUMENTMETHOD = "instrumentmethod";
        /// <summary>
        /// These ids tag the kind of object in DataObject; the later ids are mixed case, so any
        /// comparison with them must use the exact case shown.
        /// </summary>
        public const string DATAID_SPECTRALLIBRARY = "spectrallibrary";
        public const string DATAID_PROCESSINGMETHOD = "processingmethod";
        public const string DATAID_DATAPRESENTATIONLAYOUT = "datapresentationlayout";
        public const string DATAID_REPORTDEFINITION = "reportdefinition";
        public const string DATAID_ELECTRONICREPORT = "electronicreport";
        public const string DATAID_SEQUENCE  = "sequence";
        public const string DATAID_INJECTIONQUERY  = "injectionquery";
        public const string DATAID_EWORKFLOW  = "eworkflow";
        public const string DATAID_CHROMATOGRAMOVERLAYDATA  = "ChromatogramOverlayData";
        public const string DATAID_ORDEREDOVERLAYEDCHROMATOGRAMS  = "OrderedOverlayedChromatograms";
        public const string DATAID_CHROMATOGRAMOVERLAYDATA_PRINTERLAYOUT  = "ChromatogramOverlayDataPrinterLayout";
        public const string DATAID_CHROMATOGRAMZOOMAREADATA  = "ChromatogramZoomAreaData";
        public const string DATAID_MULTIPEAKSELECTIONDATA = "MultiPeakSelectionData";
        public const string DATAID_SELECTEDREPORTTABLECOLUMNS = "SelectedReportTableColumns";
        public const string DATAID_SELECTEDREPORTTABLECOLUMNSINPRINTERLAYOUT = "SelectedReportTableColumnsInPrinterLayout";
        public const string DATAID_CUSTOMFORMULADATA = "customFormulaData";
        public const string DATAID_BATCHREPORTING_INJECTION_LIST = "BatchReportingInjectionList";
        public const string DATAID_CURRENTREPORTDEFINITIONINPRINTERLAYOUT = "CurrentReportDefinitionInPrinterLayout";
        public const string DATAID_CHROMATOGRAM_SELECTFRACTIONS = "Chromatogram_SelectFractions";

        // Fields -------------------------------------------------------------
        private object m_DataObject;

        // Properties ---------------------------------------------------------
        public object DataObject
		{
			// DataObject is untyped; the typed properties below each try the cast with "as" and
			// return null when the object has another type or is absent.
			get { return m_DataObject; }
            set { m_DataObject = value; }

		}

        /// <summary>Tries to cast DataObject to IDataPresentationLayout.</summary>
        public IDataPresentationLayout DataPresentationLayout
        {
            get { return m_DataObject as IDataPresentationLayout; }
        }

        /// <summary>Tries to cast DataObject to IInstrumentMethod.</summary>
        public IInstrumentMethod InstrumentMethod
        {
            get { return m_DataObject as IInstrumentMethod; }
        }

        /// <summary>Tries to cast DataObject to ISpectraLibrary.</summary>
        public ISpectraLibrary SpectraLibrary
        {
            get { return m_DataObject as ISpectraLibrary; }
        }

        /// <summary>Try to cast DataObject to IProcessingMethod.</summary>
        public IProcessingMethod ProcessingMethod
        {
            get { return m_DataObject as IProcessingMethod; }
        }

        /// <summary>Try to cast DataObject to IReportDefinition.</summary>
        public IReportDefinition ReportDefinition
        {
            get { return m_DataObject as IReportDefinition; }
        }

        /// <summary>Try to cast DataObject to ISequence.</summary>
        public ISequence Sequence
        {
            // The id and DataObject are set independently, so a typed property can return null
            // even when the Id names that type.
            get { return (m_DataObject as ISequence); }
        }

        public IInjectionQueryDataItem InjectionQuery
        {
            get { return (m_DataObject as IInjectionQueryDataItem); }
        }

        public ISequenceDefinition EWorkflow
        {
            get { return (m_DataObject as ISequenceDefinition); }
        }

        /// <summary>Try to cast DataObject to ChromatogramOverlayData.</summary>
        public ChromatogramOverlayData OverlayData        
        {
            get { return m_DataObject as ChromatogramOverlayData; }
        }

        /// <summary>Try to cast DataObject to ChromatogramOverlayDataPrinterLayout.</summary>
        public ChromatogramOverlayDataPrinterLayout OverlayDataPrinterLayout        
        {
            get { return m_DataObject as ChromatogramOverlayDataPrinterLayout; }
        }

        /// <summary>Try to cast DataObject to ChromatogramZoomAreaData.</summary>
        public ChromatogramZoomAreaData ZoomAreaData        
        {
            get { return m_DataObject as ChromatogramZoomAreaData; }
        }

        /// <summary>Try to cast DataObject to MultiPeakSelectionData.</summary>
        public MultiPeakSelectionData MultiPeakSelectionData
        {
            get { return m_DataObject as MultiPeakSelectionData; }
        }


        // Constructors -------------------------------------------------------

        public OtherContextData(string id)
		{
			// The id-only form leaves DataObject null, so every typed accessor returns null until
			// DataObject is set.
			this.Id = id;
			this.DataObject = null;
		}

        public OtherContextData( string id, object data )
		{
			Id = id;
			this.DataObject = data;
		}

        // Subclasses ---------------------------------------------------------

        /// <summary>
        /// Other context event.
        /// </summary>
        public new class EventArgs : ContextDataBase.ContextEventArgs
        {
            // Fields -------------------------------------------------------------
            private OtherContextData m_Data;

            // Properties ---------------------------------------------------------
            public OtherContextData Data
            {
                get { return this.m_Data; }
            }

            // Constructors -------------------------------------------------------
            public EventArgs( OtherContextData data )
		{
				// Dereferences data at once, so passing null throws NullReferenceException.
				this.Id = data.Id;
				this.m_Data = data;
		}
        }
	}
}
