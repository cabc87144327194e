// The fields and state of SequenceLayoutCtrl that its other pieces use and none of them declares,
// written from their callers in SequenceLayoutCtrl.cs, SequenceLayoutCtrl.Clipboard.cs,
// SequenceLayoutCtrl.InsertAndFill.cs and SequenceLayoutCtrl.ValidateAndDispose.cs.
using System.Collections.Generic;
using System.ComponentModel;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SequenceLayoutCtrl));

        /// <summary>Held while the grid's group captions are painted (one painter at a time).</summary>
        private static readonly object s_LockObject = new object();

        /// <summary>The clipboard format under which copied or cut procedure samples are kept.</summary>
        private const string ProcedureSampleClipboardFormat = "Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureSample";

        /// <summary>The id a procedure sample is written and read under on the clipboard.</summary>
        private const string ProcedureSampleSampleId = "ProcedureSample";

        /// <summary>The id the layout is written under for the preview worker, which reads it back by it.</summary>
        private const string LayoutSerializationId = "SequenceLayout";

        private IProcedureEditorContext m_Context;

        /// <summary>The procedure whose layout is shown (the context's, once initialized).</summary>
        private IProcedure m_CurrentProcedure;

        /// <summary>The layout's samples as the grid shows them (hidden samples left out).</summary>
        private ProcedureSampleListWrapper m_DataSource;

        /// <summary>The samples of collapsed groups: kept in the layout, not shown in the grid.</summary>
        private readonly ExtendedBindingList<IProcedureSample> m_HiddenSamples = new ExtendedBindingList<IProcedureSample>();

        /// <summary>The columns of the samples grid: which are shown, their order, widths and report columns.</summary>
        private SequenceLayoutColumnManagement m_ColumnManagement;

        /// <summary>The wildcards a sample name may hold, offered by the name editors.</summary>
        private readonly IList<IWildcard> m_SampleWildcardList = SequenceLayout.SampleNameWildcards;

        /// <summary>The positions of the chosen instrument's sampler the preview places samples on.</summary>
        private IList<RackPosition> m_RackPositions = new List<RackPosition>();

        /// <summary>The sampler position the preview starts at.</summary>
        private string m_ChosenStartPosition;

        private PreviewSequenceWorker m_PreviewWorker;

        /// <summary>Finds the instruments the layout's associated instruments name.</summary>
        private readonly Mivotor.Chromeleon.Instruments.Client.InstrumentAccess m_InstrumentAccess = new Mivotor.Chromeleon.Instruments.Client.InstrumentAccess();

        /// <summary>The row and column of the cell being edited; -1 when none is.</summary>
        private int m_RowEditing = -1;
        private int m_ColEditing = -1;

        /// <summary>Set while many cells change at once (a filled column): the preview is updated once, afterwards.</summary>
        private bool m_BulkChanging;

        /// <summary>Set while the control is set up from its context.</summary>
        private bool m_Initializing;

        /// <summary>A preview update was asked for while the worker was still running.</summary>
        private bool m_ForcePreviewUpdate;

        private IProcedure CurrentProcedure
        {
            get { return m_CurrentProcedure; }
        }

        /// <summary>The worker that builds the preview sequence; made on first use, its results reported to OnPreviewWorkerFinished.</summary>
        private PreviewSequenceWorker PreviewWorker
        {
            get
            {
                if (m_PreviewWorker == null)
                {
                    m_PreviewWorker = new PreviewSequenceWorker(LicenseManager.UsageMode == LicenseUsageMode.Designtime);
                    m_PreviewWorker.WorkerFinished += this.OnPreviewWorkerFinished;
                }
                return m_PreviewWorker;
            }
        }
    }
}
