/*
 * Wizard page that lets the user pick a single instrument, connects to it when Next is pressed,
 * and stores the instrument, a symbol snapshot and an inject device in the shared wizard context.
 * The constructor hooks list events and disables Next, and Initialize must then supply the context
 * and subscribe to the wizard's BeforeNext. On Next, the connection dialog runs, TryNext refreshes
 * the context when the instrument changed, and ApplyInjectDevice picks the inject device. Any
 * failure along that path cancels navigation so the wizard stays on this page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.VisualComponents.Properties;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms;


namespace Mivotor.Chromeleon.VisualComponents
{
    public class InstrumentSelection : WizardControlBase, ISequenceWizardControl
    {
        /// <summary>
        /// Set only by Initialize; the BeforeNext handler, TryNext and OnVisibleChanged read it
        /// without a null check.
        /// </summary>
        private ISequenceWizardContext m_Context;
        private IContainer components;
        private ErrorProvider m_ErrorProvider;
        private SimpleBackgroundPanel formBackgroundPanel1;
        private Label label1;
        private InstrumentList m_InstrumentList;
        private CustomTableLayoutPanel customTableLayoutPanel1;

        public InstrumentSelection()
        {
            InitializeComponent();

            m_InstrumentList.ListChanged += OnInstrumentListChanged;
            // Stays disabled until OnInstrumentListPropertyChanged sees a selected instrument.
            NextEnabled = false;
        }

        #region ISequenceWizardControl Members

        void ISequenceWizardControl.Initialize(ISequenceWizardContext context)
        {
            m_Context = context;
            // BeforeNext is raised for every page of the wizard, so the handler checks which page
            // is current.
            m_Context.WizardControl.BeforeNext += OnWizardControlBeforeNext;
        }

        HelpTopicId ISequenceWizardControl.HelpId
        {
            get
            {
                return HelpTopicId.WizSeqApplyInstLoaded;
            }
        }

        // Preselect an instrument if there is just one
        private static void OnInstrumentListChanged(object sender, ListChangedEventArgs e)
        {
            // Only a full reload counts. If the reloaded list holds exactly one instrument, that
            // item is selected automatically. A sender of another type is ignored.
            if (e.ListChangedType == ListChangedType.Reset)
            {
                var instrumentList = sender as InstrumentSelectorListView;
                if (instrumentList != null && instrumentList.Items.Count == 1)
                {
                    instrumentList.Items[0].Selected = true;
                }
            }
        }

        #endregion

        #region Event handlers for BeforeNext

        private void OnWizardControlBeforeNext(object sender, CancelEventArgs e)
        {
            // Pages other than this one pass through without touching e.Cancel.
            if (m_Context.WizardControl.SelectedWizardPage == WizardPage)
            {
                try
                {
                    UseWaitCursor = true;

                    bool canceled = false;

                    if (m_InstrumentList.SelectedInstrument != null)
                    {
                        using (var connectionDialog = new InstrumentConnectionProgressDialog())
                        {
                            // Allows the dialog to return without a live connection, which is why
                            // the instrument below falls back to the list selection.
                            connectionDialog.AllowWorkOffline = true;

                            var connectionResult = connectionDialog.Connect(this,
                                m_InstrumentList.SelectedInstrument.ServerName,
                                m_InstrumentList.SelectedInstrument.Name,
                                ConnectionRequirements.SymbolTableRead);

                            if (DialogResult.Cancel != connectionResult)
                            {
                                // Lets pending window messages run after the dialog closes, before
                                // the symbol table is processed.
                                Application.DoEvents();

                                // Uses the dialog's connected instrument when it has one,
                                // otherwise the instrument selected in the list.
                                var instrument = connectionDialog.ConnectedInstrument ?? m_InstrumentList.SelectedInstrument;

                                canceled = !this.TryNext(instrument, connectionDialog.XmlSymbolTable);
                            }
                            else
                            {
                                canceled = true;
                            }
                        }
                    }
                    else
                    {
                        canceled = true;
                    }
                    // True keeps the wizard on this page: when nothing is selected, when the
                    // dialog is cancelled or when TryNext fails.
                    e.Cancel = canceled;
                }
                finally
                {
                    // Runs even if connecting or a nested dialog throws, so the wait cursor cannot
                    // stay on.
                    UseWaitCursor = false;
                }
            }
        }

        private void OnInstrumentListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_InstrumentList.SelectedInstrument != null)
            {
                NextEnabled = true;
            }
        }
        #endregion

        #region Private request / write methods

        private bool TryNext(IInstrument instrument, IXmlSymbolTable xmlSymbolTable)
        {
            bool result = false;
            // Without a symbol table, the method logs an error and returns false, which blocks the
            // step.
            if (xmlSymbolTable != null)
            {
                // Apply symbols, if instrument has changed.
                if (m_Context.Instrument == null || m_Context.Instrument.ApplicationUri != instrument.ApplicationUri)
                {
                    // Reselecting an instrument with the same ApplicationUri keeps the earlier
                    // snapshot, and only a different URI replaces it.
                    m_Context.Instrument = instrument;

                    // Get the symbols from connection dialog and store it 
                    m_Context.SymbolTableSnapshot = xmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;
                }

                // The inject device is chosen again on every Next, even when the snapshot was
                // kept.
                if (this.ApplyInjectDevice())
                {
                    result = true;
                }
            }
            else
            {
                m_Context.Log.Error("No symbols available");
            }
            return result;
        }

        private bool ApplyInjectDevice()
        {
            // With no context or snapshot, the method falls through and returns false.
            if (m_Context != null && m_Context.SymbolTableSnapshot != null)
            {
                // Only connected inject devices from the snapshot are considered.
                List<IDevice> injectDevices = DeviceHelper.GetInjectDevices(m_Context.SymbolTableSnapshot, DeviceHelper.InjectDeviceRequirement.IsConnected).ToList();
                // With zero devices the context gets null and navigation proceeds. One device is
                // taken directly. Two or more open a selection dialog.
                if (injectDevices.Count > 0)
                {
                    if (injectDevices.Count == 1)
                    {
                        m_Context.InjectDevice = injectDevices.First();
                        return true;
                    }

                    using (var injectDeviceSelection = new InjectDeviceSelection(injectDevices.ToList()))
                    {
                        // Any result other than OK falls through to return false, which cancels
                        // Next.
                        if (injectDeviceSelection.ShowDialog(this) == DialogResult.OK)
                        {
                            m_Context.InjectDevice = injectDeviceSelection.SelectedInjectDevice;
                            return true;
                        }
                    }
                }
                else
                {
                    m_Context.Log.Info("No inject device available");
                    m_Context.InjectDevice = null;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Overridden Properties
        public override string Title
        {
            get
            {
                return Resources.InstrumentConfigurationTitle;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.InstrumentConfigurationDescription;
            }
        }
        #endregion

        #region Overridden methods
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // With exactly one instrument selected, focus moves to the wizard's Next button when
            // the page becomes visible.
            if (Visible && m_InstrumentList.SelectedInstruments.Count() == 1)
            {
                m_Context.WizardControl.NextButton.Select();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ErrorProvider created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the layout: a label and the instrument list in one table. MultiSelect is false,
        /// so SelectedInstrument is the only selection, and PropertyChanged is wired here rather
        /// than in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InstrumentSelection));
            this.m_ErrorProvider = new ErrorProvider(this.components);
            this.formBackgroundPanel1 = new SimpleBackgroundPanel();
            this.customTableLayoutPanel1 = new CustomTableLayoutPanel();
            this.label1 = new Label();
            this.m_InstrumentList = new InstrumentList();
            ((ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // formBackgroundPanel1
            // 
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.BackColor = Color.FromArgb(231, 243, 255);
            this.formBackgroundPanel1.BorderStyle = BorderStyle.Fixed3D;
            this.formBackgroundPanel1.Controls.Add(this.customTableLayoutPanel1);
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Office2007Theme)(-1));
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.label1, 1, 1);
            this.customTableLayoutPanel1.Controls.Add(this.m_InstrumentList, 1, 2);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.customTableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // m_InstrumentList
            // 
            this.m_InstrumentList.BorderStyle = BorderStyle.FixedSingle;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_InstrumentList, 2);
            resources.ApplyResources(this.m_InstrumentList, "m_InstrumentList");
            this.m_InstrumentList.FilterVisible = true;
            this.m_InstrumentList.MultiSelect = false;
            this.m_InstrumentList.ToolBarVisible = false;
            this.m_InstrumentList.Name = "m_InstrumentList";
            this.m_InstrumentList.SelectionDelay = 1;
            this.m_InstrumentList.VisibleColumns = ((InstrumentSelectorListView.ColumnOptions)(9));
            this.m_InstrumentList.PropertyChanged += new PropertyChangedEventHandler(this.OnInstrumentListPropertyChanged);
            // 
            // InstrumentSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "InstrumentSelection";
            ((ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
