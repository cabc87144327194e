using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;
using IDataReportDefinition = Mivotor.Chromeleon.Data.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    ///   A collection of the injections of a sequence that should be rendered together in a report.
    /// </summary>
    /// <remarks>
    ///   A list of injections is decoupled from the Sequence in the following ways:
    ///   A sequence of injections can be created other than by Sequence.Injections
    ///   The report definition is independent of the sequence.
    /// </remarks>
    public class BatchReportInjectionCollection : IEnumerable<IInjection>, IDisposable
    {
        private readonly IList<IInjection> m_InjectionsToReport;
        private readonly IInjectionQueryDataItem m_InjectionQuery;
        private readonly ISequence m_Sequence;
        private readonly bool m_IsSubset;
        private readonly IEnumerable<IInjection> m_AllInjections;
        private string m_ChannelName;
        private string m_ReportDefinitionName;
        private IReportDefinition m_ReportDefinition;
        private FormulaOneSpreadsheet m_WorkbookRenderer;
        private IDataPresentationEnvironment m_Environment;
        private bool m_Disposed;

        /// <summary>
        ///   Create a sequence that includes all injections in the sequence.
        /// </summary>
        public BatchReportInjectionCollection(ISequence sequence)
        {
            // Reported and all injections share the same list, so a change to sequence.Injections
            // shows in both views and IsSubset stays false.
            m_Sequence = sequence;
            m_InjectionsToReport = sequence.Injections;
            m_AllInjections = m_InjectionsToReport;
            m_IsSubset = false;
        }

        /// <summary>
        ///   Create a sequence that includes only a subset of the sequences injections.
        /// </summary>
        public BatchReportInjectionCollection(ISequence sequence, IEnumerable<IInjection> injectionsToReport)
        {
            m_Sequence = sequence;
            m_AllInjections = sequence.Injections;
            if (injectionsToReport is null)
            {
                m_InjectionsToReport = new List<IInjection>();
            }
            else
            {
                // The input is always copied into a new list, so later changes to the caller's
                // collection do not change what is reported.
                var injectionsAsCollection = injectionsToReport as IList<IInjection> ?? injectionsToReport.ToList();
                m_InjectionsToReport = new List<IInjection>(injectionsAsCollection);
            }


            // Subset is decided by count alone. With 10 injections in the sequence and 3 chosen,
            // IsSubset is true; choosing 10 different injections would leave it false. A null
            // argument gives an empty list, which counts as a subset unless the sequence has no
            // injections.
            if (sequence.Injections.Count != m_InjectionsToReport.Count())
            {
                m_IsSubset = true;
            }
        }


        /// <summary>
        /// With no sequence, SequenceName is empty and no default channel or report definition can
        /// be found, so CanPrintReport stays false unless a derived class overrides it.
        /// </summary>
        public BatchReportInjectionCollection(IEnumerable<IInjection> injectionsToReport)
        {
            if (injectionsToReport is null)
            {
                m_InjectionsToReport = new List<IInjection>();
            }
            else
            {
                m_InjectionsToReport = new List<IInjection>(injectionsToReport);
            }

            m_AllInjections = m_InjectionsToReport;
        }

        public BatchReportInjectionCollection(IInjectionQueryDataItem injectionQuery,
            IEnumerable<IInjection> allInjections,
            IList<IInjection> injectionsToReport, bool isSubset)
        {
            m_InjectionQuery = injectionQuery;
            m_IsSubset = isSubset;
            if (injectionsToReport is null)
            {
                m_InjectionsToReport = new List<IInjection>();
            }
            else
            {
                // The given list is kept by reference, not copied, so changes the caller makes to
                // it later are reported too.
                m_InjectionsToReport = injectionsToReport;
            }

            m_AllInjections = allInjections;
        }

        /// <summary>
        ///   The sequence containing the injections to report.
        /// </summary>
        public ISequence Sequence => m_Sequence;

        public string SequenceName => m_Sequence is not null ? m_Sequence.Name : string.Empty;

        /// <summary>
        ///   The injection query item that generated the injection collection.
        /// </summary>
        public IInjectionQueryDataItem InjectionQuery => m_InjectionQuery;

        /// <summary>
        ///   Indicates whether the collection of injections to report is a subset of all the sequences injections.
        /// </summary>
        public bool IsSubset => m_IsSubset;

        public int Count => m_InjectionsToReport.Count;

        public IInjection this[int index] => m_InjectionsToReport[index];

        /// <summary>
        ///   All injections in the sequence.
        /// </summary>
        public IEnumerable<IInjection> AllInjections => m_AllInjections;

        /// <summary>
        ///   All injections included in the collection.
        /// </summary>
        public IEnumerable<IInjection> AllInjectionsToReport => m_InjectionsToReport;

        protected virtual string ReportDefinitionStackId => string.Empty;

        /// <summary>
        ///   The name of the channel that generated the chromatogram.
        /// </summary>
        public string ChannelName => m_ChannelName;

        public string ReportDefinitionName => m_ReportDefinitionName;

        /// <summary>
        ///   The report definition to use when rendering the sequence of injections.
        /// </summary>
        public IReportDefinition ReportDefinition
        {
            get => m_ReportDefinition;
            // Assigning disposes the previous definition and clears its name, so the name must be
            // set only after assigning.
            private set
            {
                if (m_ReportDefinition is not null)
                {
                    m_ReportDefinition.Dispose(true);
                    m_ReportDefinition = null;
                }

                m_ReportDefinitionName = null;
                m_ReportDefinition = value;
            }
        }

        public virtual bool CanPrintReport
        {
            get
            {
                // Printing needs both a report definition and a channel; either one missing blocks
                // it.
                bool canPrint = ReportDefinition is not null && !string.IsNullOrEmpty(ChannelName);
                return canPrint;
            }
        }

        /// <summary>
        ///   Creates a default report and channel name for printing and previewing.
        /// </summary>
        protected void CreateDefaultReport()
        {
            // The default is built once; later calls do not refresh the channel or the definition
            // until it is cleared.
            if (ReportDefinition is not null)
            {
                return;
            }

            // The channel is resolved even when no report definition is found, so ChannelName can
            // be set while ReportDefinition stays null.
            m_ChannelName = GetDefaultChannelName();
            IDataReportDefinition dataReportDefinition = GetDefaultDataReportDefinition();
            if (dataReportDefinition is not null)
            {
                // The renderer and environment are created lazily and reused by any later call.
                if (m_WorkbookRenderer is null)
                {
                    m_WorkbookRenderer = new FormulaOneSpreadsheet();
                }

                if (m_Environment is null)
                {
                    m_Environment = Utilities.CreateEnvironment();
                    // The undo stack is picked by ReportDefinitionStackId, which is empty unless a
                    // derived class overrides it.
                    m_Environment.UndoRedo.ActivateStack(ReportDefinitionStackId);
                }

                ReportDefinition =
                    ReportDefinitionFactory.CreateReportDefinition(dataReportDefinition, m_Environment, null, m_WorkbookRenderer.Workbook);
                // Must come after the assignment above, because the setter resets the name to
                // null.
                m_ReportDefinitionName = dataReportDefinition.Name;
                // Called only when a definition was actually created.
                OnReportDefinitionCreated();
            }
        }

        /// <summary>
        ///   Method invoked at the end of the CreateDefaulTreport method.
        /// </summary>
        protected virtual void OnReportDefinitionCreated()
        {
            // Do nothing. 
        }

        /// <summary>
        ///   Returns the preferred chanel name of the sequence.
        /// </summary>
        private string GetDefaultChannelName()
        {
            if (m_Sequence is null)
            {
                return null;
            }

            string channelName = m_Sequence.GetResolvedPreferredChannel();
            // Falls back to the first available channel of the first reported injection when the
            // sequence has no preferred channel.
            if (string.IsNullOrEmpty(channelName) && m_InjectionsToReport is not null && m_InjectionsToReport.Any())
            {
                IInjection firstInjection = m_InjectionsToReport[0];
                IEnumerable<string> chromatographicChannels =
                    ChannelHelpers.GetAvailableChannelNames(firstInjection);
                if (chromatographicChannels != null)
                {
                    channelName = chromatographicChannels.FirstOrDefault();
                }
            }

            return channelName;
        }

        /// <summary>
        ///   Returns the default report definition for a sequence.
        /// </summary>
        private IDataReportDefinition GetDefaultDataReportDefinition()
        {
            IDataReportDefinition dataReportDefinition = null;
            // Without a sequence or with nothing to report, no definition is chosen, so
            // CreateDefaultReport leaves ReportDefinition null.
            if (m_Sequence is null || m_InjectionsToReport is null || !m_InjectionsToReport.Any())
            {
                return null;
            }

            //First pick up the preferred report definition within the sequence
            dataReportDefinition = m_Sequence.PreferredReportDefinition;

            //If the sequence has no report definition choose the first one
            if (dataReportDefinition is null && m_Sequence.ReportDefinitions.Count > 0)
            {
                dataReportDefinition = m_Sequence.ReportDefinitions[0];
            }

            return dataReportDefinition;
        }


        #region IEnumerable<IInjection> Members

        public IEnumerator<IInjection> GetEnumerator()
        {
            return (IEnumerator<IInjection>)m_InjectionsToReport.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_InjectionsToReport.GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_Disposed makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if(m_ReportDefinition is not null)
                    {
                        // Goes through the setter so the definition is disposed and its name
                        // cleared.
                        ReportDefinition = null;
                    }
                    if (m_WorkbookRenderer is not null)
                    {
                        m_WorkbookRenderer.Dispose();
                        m_WorkbookRenderer = null;
                    }
                    // The environment is only released here, not disposed.
                    m_Environment = null;
                }
                
                m_Disposed = true;
            }
        }

        #endregion
    }
}
