/*
 * Supplies the sequence layout control's help topic, a validation step that commits pending grid
 * edits before validating child controls, and cleanup for disposal. Validation stops when a commit
 * throws, showing the message on the current cell instead of running child validation. Disposal
 * detaches handlers from the preview worker, the context and the current procedure's sequence
 * definition, clears bindings, then disposes the data source and components.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using log4net;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using System;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl : System.Windows.Forms.UserControl, IProcedureControl
    {
        /// <summary>
        /// The same topic is returned for every instance.
        /// </summary>
        public Mivotor.Chromeleon.Help.HelpTopicId TopicId
        {
            get
            {
                return Mivotor.Chromeleon.Help.HelpTopicId.Procedure_Sequence_Layout_Overview;
            }
        }

        public bool ValidateView()
        {
            bool hadException = false;
            try
            {
                // The current cell is committed before the table's record; if it throws, the table
                // commit is skipped.
                m_GridCtrl.TableControl.CurrentCell.EndEdit();
                m_GridCtrl.Table.EndEdit();
            }
            catch (Exception e)
            {
                // Refresh redraws the grid so the error text set here on the current cell becomes
                // visible.
                m_GridCtrl.TableControl.CurrentCell.ErrorMessage = e.Message;
                hadException = true;
                m_GridCtrl.Refresh();
            }
            // When a commit fails, child validation never runs.
            if (hadException)
                return false;

            return this.ValidateChildren();
        }

        protected
            override void Dispose(bool disposing)
        {
            // Managed objects are touched only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (m_PreviewWorker != null)
                {
                    m_PreviewWorker.WorkerFinished -= this.OnPreviewWorkerFinished;
                }
                if (m_NumberOfAlternatingBrackets != null)
                    m_NumberOfAlternatingBrackets.DataBindings.Clear();
                if (m_MaxSamplesPerBracket != null)
                    m_MaxSamplesPerBracket.DataBindings.Clear();
                if (m_MaxBracketsPerSequence != null)
                    m_MaxBracketsPerSequence.DataBindings.Clear();
                if (m_UseBracketAfterHeader != null)
                    m_UseBracketAfterHeader.DataBindings.Clear();
                if (m_DataSource != null)
                    m_DataSource.Dispose();
                if (m_Context != null)
                {
                    m_Context.ProcedureChanged -= this.OnContextProcedureChanged;
                    m_Context.ProcedureSaving -= this.OnContextEditorSaving;
                    // These handlers are removed only when a context exists, because this check
                    // sits inside the context check.
                    if (m_CurrentProcedure != null)
                    {
                        m_CurrentProcedure.SequenceDefinition.AssociatedInstruments.ListChanged -= this.OnAssociatedInstrumentsListChanged;
                        if (m_CurrentProcedure.SequenceDefinition.Layout != null)
                        {
                            // A new delegate still unsubscribes, since removal matches delegates
                            // by target and method.
                            m_CurrentProcedure.SequenceDefinition.Layout.ChildrenDisposed -= new EventHandler<Mivotor.Chromeleon.Data.DisposeEventArgs>(this.OnLayoutChildrenDisposed);
                        }
                    }
                }
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
