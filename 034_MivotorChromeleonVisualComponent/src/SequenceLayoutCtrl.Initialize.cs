// The set-up of SequenceLayoutCtrl from its editor context and the handlers its designer part and
// its pieces subscribe that no piece held, written from their callers (the designer part,
// Dispose in SequenceLayoutCtrl.ValidateAndDispose.cs, ReinitializeControls and UpdatePreview in
// SequenceLayoutCtrl.InsertAndFill.cs).
using System;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl
    {
        /// <summary>
        /// Shows the layout of the context's procedure and follows the context: a changed procedure
        /// is shown anew, a save first stores the grid's column layout in the layout. Dispose
        /// removes the subscriptions.
        /// </summary>
        public void Initialize(IProcedureEditorContext context)
        {
            try
            {
                m_Initializing = true;

                m_Context = context;
                m_Context.ProcedureChanged += this.OnContextProcedureChanged;
                m_Context.ProcedureSaving += this.OnContextEditorSaving;

                m_InstrumentAccess.Initialize();

                AttachProcedure(m_Context.Procedure);
                ReinitializeControls();
            }
            finally
            {
                m_Initializing = false;
            }

            // UpdatePreview does nothing while initializing.
            UpdatePreview();
        }

        private void AttachProcedure(IProcedure procedure)
        {
            m_CurrentProcedure = procedure;
            if (procedure == null)
            {
                return;
            }

            procedure.SequenceDefinition.AssociatedInstruments.ListChanged += this.OnAssociatedInstrumentsListChanged;
            ISequenceLayout layout = procedure.SequenceDefinition.Layout;
            if (layout != null)
            {
                layout.ChildrenDisposed += this.OnLayoutChildrenDisposed;
            }
            m_ColumnManagement = new SequenceLayoutColumnManagement(layout);
        }

        private void DetachProcedure()
        {
            if (m_CurrentProcedure == null)
            {
                return;
            }

            m_CurrentProcedure.SequenceDefinition.AssociatedInstruments.ListChanged -= this.OnAssociatedInstrumentsListChanged;
            if (m_CurrentProcedure.SequenceDefinition.Layout != null)
            {
                m_CurrentProcedure.SequenceDefinition.Layout.ChildrenDisposed -= this.OnLayoutChildrenDisposed;
            }
            m_HiddenSamples.Clear();
            m_CurrentProcedure = null;
        }

        private void OnContextProcedureChanged(object sender, EventArgs e)
        {
            DetachProcedure();
            try
            {
                m_Initializing = true;
                AttachProcedure(m_Context.Procedure);
                ReinitializeControls();
            }
            finally
            {
                m_Initializing = false;
            }
            UpdatePreview();
        }

        private void OnContextEditorSaving(object sender, SavingEventArgs e)
        {
            if (m_ColumnManagement != null && CurrentProcedure != null)
            {
                SerializeColumnManagement(m_ColumnManagement, CurrentProcedure.SequenceDefinition.Layout);
            }
        }

        /// <summary>Stores the column layout in the sequence layout (its TableLayout), under the id the launch reads it by.</summary>
        private static void SerializeColumnManagement(SequenceLayoutColumnManagement columnManagement, ISequenceLayout layout)
        {
            var writer = new CmDataWriter();
            writer.Target.WriteObject(SampleConfiguration.ColumnManagementId, columnManagement);
            layout.TableLayout = writer.XmlDocument.InnerXml;
        }

        /// <summary>Reads the column layout the sequence layout holds into <paramref name="columnManagement"/>; a layout with none leaves it as it is.</summary>
        private static void DeserializeColumnManagement(SequenceLayoutColumnManagement columnManagement, ISequenceLayout layout)
        {
            if (string.IsNullOrEmpty(layout.TableLayout))
            {
                return;
            }

            var document = new XmlDocument();
            document.LoadXml(layout.TableLayout);
            var reader = new CmDataReader(document, new[] { typeof(SequenceLayoutColumnManagement) });
            SequenceLayoutColumnManagement read;
            reader.Source.ReadObject(SampleConfiguration.ColumnManagementId, columnManagement, false, out read);
        }

        private void OnPreviewNumberOfSamplesValueChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        private void OnMaxSamplesPerBracketValueChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        private void OnUseBracketAfterHeaderCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            UpdatePreview();
        }

        private void OnChosenStartPositionChanged(object sender, EventArgs e)
        {
            m_ChosenStartPosition = m_StartPosition.SelectedIndex < 0 ? null : m_StartPosition.Text;
            UpdatePreview();
        }

        /// <summary>
        /// Shows the preview the worker built and the sampler positions it may start at; a preview
        /// asked for while the worker ran is built now.
        /// </summary>
        private void OnPreviewWorkerFinished(object sender, WorkerFinishedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new WorkerFinishedHandler(OnPreviewWorkerFinished), sender, e);
                return;
            }

            if (e.Error != null)
            {
                s_Logger.Error(e.Error);
            }
            else
            {
                m_PreviewGrid.DataSource = e.Preview;

                string chosen = m_ChosenStartPosition;
                m_StartPosition.Items.Clear();
                foreach (string position in e.AvailablePositions)
                {
                    m_StartPosition.Items.Add(position);
                }
                m_StartPosition.Enabled = e.NeedsStartPositions;
                if (chosen != null && e.AvailablePositions.Contains(chosen))
                {
                    m_StartPosition.SelectedIndexChanged -= this.OnChosenStartPositionChanged;
                    m_StartPosition.SelectedItem = chosen;
                    m_StartPosition.SelectedIndexChanged += this.OnChosenStartPositionChanged;
                }
            }

            if (m_ForcePreviewUpdate)
            {
                m_ForcePreviewUpdate = false;
                UpdatePreview();
            }
        }
    }
}
