/*
 * Shared state for the steps of a procedure run wizard. It holds the chosen instrument and inject
 * device, sequence name, comment and location, sample count and start position, and rack
 * positions. It also holds the linked methods, layout, report definition and spectral libraries,
 * plus a symbol table snapshot. SequenceCreationContext copies these values when it is built from
 * a ProcedureRunContext. InstrumentChanged and InjectDeviceChanged cover the two device
 * selections.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.LogicUtil.TrayLayout;
using log4net;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal interface IProcedureRunContext
    {
        #region Events

        event EventHandler InstrumentChanged;

        event EventHandler InjectDeviceChanged;

        #endregion

        #region Properties
        
        bool RunSequenceAfterCreation { get; set; }

        string SequenceName { get; set; }

        string SequenceComment { get; set; }
        
        string SequenceLocation { get; set; }

        int NumberOfSamples { get; set; }

        string SampleStartPosition { get; set; }
                
        /// <summary>
        /// Settable snapshot of a symbol table kept alongside the other run settings.
        /// </summary>
        ISymbolTable SymbolTableSnapshot { get; set; }

        IProcedure Procedure { get; }

        IInstrument SelectedInstrument { get; set; }

        IDevice SelectedInjectDevice { get; set; }

        /// <summary>
        /// Get-only, so callers work on the list the context returns rather than replacing it.
        /// </summary>
        IList<RackPosition> RackPositions { get; }

        WizardControl WizardControl { get; }

        IDataPresentationLayout DataPresentationLayout { get; set; }

        /// <summary>
        /// Copied into SequenceCreationContext.SaveDataPresentationLayoutLink along with the layout
        /// itself.
        /// </summary>
        bool SaveLinkToDataPresentationLayout { get; set; }

        IInstrumentMethod InstrumentMethod { get; set; }

        IProcessingMethod ProcessingMethod { get; set; }

        IReportDefinition ReportDefinition { get; set; }

        bool SaveLinkToReportDefinition { get; set; }

        IList<ISpectraLibrary> SpectralLibraries { get; }

        #endregion

        #region Methods

        /// <summary>
        /// A read-only property, even though it sits in the Methods region.
        /// </summary>
        ILog Log { get; }

        /// <summary>
        /// Both name and location checks report the outcome as a bool and pass a message back
        /// through the out parameter; the overloads also take a ProcedureReportContext.
        /// </summary>
        bool ValidateSequenceName(string sequenceName, out string errorMessage);

        bool ValidateSequenceName(string sequenceName, ProcedureReportContext reportContext, out string errorMessage);

        bool ValidateSequenceLocation(string sequenceLocation, out string errorMessage);

        bool ValidateSequenceLocation(string sequenceLocation, ProcedureReportContext reportContext, out string errorMessage);

        #endregion
    }
}
