/*
 * Hosts a SyringeExchangeWizardControl in a tool-window dialog whose configuration travels as
 * bytes. SetData turns a UserControlDataPacket byte array into a SyringeExchangeConfiguration, and
 * GetData saves the wizard's result back into bytes. Closing goes through the wizard: any close
 * request is cancelled until the wizard reports IsClosing, and finishing the last page requests a
 * close.
 */
namespace Brimerel.TriPlusII.Views
{
    using Ctc.Palplus.Integration.Controls.ToolControls.Forms;
    using Ctc.Palplus.Integration.Driver.Controls;
    using Ctc.Palplus.Integration.Driver.Controls.ToolConfigurations;
    using Ctc.Palplus.Integration.Driver.DataExchange;
    using Brimerel.TriPlusII.Utilities;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class SyringeExchangeDialog : Form
    {
        private IContainer components;
        private Panel panel1;
        private SyringeExchangeWizardControl syringeExchangeWizardControl;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;

        public SyringeExchangeDialog()
        {
            this.InitializeComponent();
            this.tableLayoutPanel1.AutoScroll = true;
            // The minimum scroll size comes from the panel's designed size, so a smaller window
            // scrolls instead of squeezing the wizard.
            this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;
            this.syringeExchangeWizardControl.FinishedOnLastPage += new EventHandler(this.Finish_Click);
            this.Closing += new CancelEventHandler(this.SyringeChangeWizardForm_Closing);
        }

        public byte[] GetData()
        {
            // Needs a Configuration from SetData first, because InitializeComponent sets it to
            // null.
            return this.syringeExchangeWizardControl.Configuration.SaveResult().ToByteArray();
        }

        public void SetData(byte[] data)
        {
            try
            {
                // Null input keeps the current configuration; a malformed packet is logged and
                // also leaves it unchanged, because the assignment never runs.
                if (data != null)
                {
                    this.syringeExchangeWizardControl.Configuration = UserControlDataPacket.FromByteArray(data).CreateConfiguration<SyringeExchangeConfiguration>();
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Raised by the wizard's FinishedOnLastPage; this close still goes through
        /// SyringeChangeWizardForm_Closing.
        /// </summary>
        private void Finish_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(SyringeExchangeDialog));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.syringeExchangeWizardControl = new SyringeExchangeWizardControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.tableLayoutPanel1.BackColor = SystemColors.Control;
            manager.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            manager.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.panel1.Controls.Add(this.syringeExchangeWizardControl);
            manager.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.syringeExchangeWizardControl.Configuration = null;
            manager.ApplyResources(this.syringeExchangeWizardControl, "syringeExchangeWizardControl");
            this.syringeExchangeWizardControl.Name = "syringeExchangeWizardControl";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.Controls.Add(this.tableLayoutPanel1);
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.Name = "SyringeExchangeDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void SyringeChangeWizardForm_Closing(object sender, CancelEventArgs e)
        {
            // While the wizard is busy, a close is refused. Otherwise the wizard is asked to
            // BeginClose and this request is still cancelled, so the form only closes on a Close
            // that arrives once IsClosing is true.
            if (!this.syringeExchangeWizardControl.IsClosing)
            {
                if (this.syringeExchangeWizardControl.IsBusy)
                {
                    e.Cancel = true;
                }
                else
                {
                    this.syringeExchangeWizardControl.BeginClose();
                    e.Cancel = true;
                }
            }
        }

        public SyringeExchangeWizardControl MainControl
        {
            get
            {
                return this.syringeExchangeWizardControl;
            }
        }

        public string Title
        {
            set
            {
                this.Text = value;
            }
        }
    }
}
