/*
 * Public bundle of the inputs needed to create a sequence: name, location and description,
 * instrument and inject device, rack positions, sample count and start position, and the
 * processing and instrument methods. It also holds the report definition and data presentation
 * layout with their save-link flags, and the spectral libraries. It can be filled property by
 * property after the public constructor. The internal constructor instead copies everything in one
 * step from a ProcedureRunContext.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class SequenceCreationContext
    {
        #region Setters 

        public SequenceCreationContext()
        {
        }

        /// <summary>
        /// RackPositions keeps whatever list the run context returns, while libraries are copied
        /// item by item into this context's own list. Later additions to the run context's library
        /// list therefore do not appear here.
        /// </summary>
        internal SequenceCreationContext(ProcedureRunContext procedureRunContext)
        {
            NumberOfSamples = procedureRunContext.NumberOfSamples;
            InjectDevice = procedureRunContext.SelectedInjectDevice;
            RackPositions = procedureRunContext.RackPositions;
            Instrument = procedureRunContext.SelectedInstrument;
            DataPresentationLayout = procedureRunContext.DataPresentationLayout;
            SaveDataPresentationLayoutLink = procedureRunContext.SaveLinkToDataPresentationLayout;
            InstrumentMethod = procedureRunContext.InstrumentMethod;
            ProcessingMethod = procedureRunContext.ProcessingMethod;
            ReportDefinition = procedureRunContext.ReportDefinition;
            SaveReportDefinitionLink = procedureRunContext.SaveLinkToReportDefinition;
            // SequenceComment is stored under the name SequenceDescription.
            SequenceDescription = procedureRunContext.SequenceComment;
            SequenceLocation = procedureRunContext.SequenceLocation;
            SequenceName = procedureRunContext.SequenceName;
            // SampleStartPosition is stored under the name StartPosition.
            StartPosition = procedureRunContext.SampleStartPosition;
            foreach (var library in procedureRunContext.SpectralLibraries)
            {
                SpectralLibraries.Add(library);
            }
        }

        #endregion

        #region Properties

        public string SequenceName { get; set; }

        public string SequenceLocation { get; set; }

        public string SequenceDescription { get; set; }

        public IInstrument Instrument { get; set; }

        public IDevice InjectDevice { get; set; }

        public IList<RackPosition> RackPositions { get; set; }

        public int NumberOfSamples { get; set; }

        public IProcessingMethod ProcessingMethod { get; set; }

        public IInstrumentMethod InstrumentMethod { get; set; }

        public IReportDefinition ReportDefinition { get; set; }

        public bool SaveReportDefinitionLink { get; set; }

        public IDataPresentationLayout DataPresentationLayout { get; set; }

        public bool SaveDataPresentationLayoutLink { get; set; }

        public IList<ISpectraLibrary> SpectralLibraries
        {
            // Created on first access, so it never returns null even though it has no setter.
            get { return m_SpectralLibraries ?? (m_SpectralLibraries = new List<ISpectraLibrary>()); }
        }
       
        /// <summary>
        /// Backing list; it stays null until SpectralLibraries is first read.
        /// </summary>
        private List<ISpectraLibrary> m_SpectralLibraries;

        public string StartPosition { get; set; }

        #endregion   
    }
}
