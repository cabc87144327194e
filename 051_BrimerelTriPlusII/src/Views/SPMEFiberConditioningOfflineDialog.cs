/*
 * Wraps the SPMEFiberConditioningOffline control in a resizable dialog with OK and Cancel buttons.
 * Callers reach the hosted control through MainControl and set the caption through Title. Both
 * buttons set DialogResult and then hide the form instead of closing it, so the instance and the
 * state of its control stay available after the dialog returns.
 */
namespace Brimerel.TriPlusII.Views
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class SPMEFiberConditioningOfflineDialog : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox GroupBox;
        private Button buttonOK;
        private Button buttonCancel;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel1;
        private Brimerel.TriPlusII.Controls.SPMEFiberConditioningOffline spmeFiberConditioningOffline;

        public SPMEFiberConditioningOfflineDialog()
        {
            this.InitializeComponent();
            this.tableLayoutPanel1.AutoScroll = true;
            // The minimum scroll size comes from the panel's designed size, so shrinking the
            // dialog below that size shows scroll bars rather than squeezing the content.
            this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            this.Hide();
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            this.Hide();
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
            ComponentResourceManager manager = new ComponentResourceManager(typeof(SPMEFiberConditioningOfflineDialog));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.GroupBox = new GroupBox();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.spmeFiberConditioningOffline = new Brimerel.TriPlusII.Controls.SPMEFiberConditioningOffline();
            this.tableLayoutPanel1.SuspendLayout();
            this.GroupBox.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.tableLayoutPanel1.BackColor = SystemColors.Control;
            manager.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.GroupBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            this.GroupBox.Controls.Add(this.buttonCancel);
            this.GroupBox.Controls.Add(this.buttonOK);
            manager.ApplyResources(this.GroupBox, "GroupBox");
            this.GroupBox.Name = "GroupBox";
            this.GroupBox.TabStop = false;
            manager.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new EventHandler(this.ButtonCancel_Click);
            manager.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
            manager.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.panel1.Controls.Add(this.spmeFiberConditioningOffline);
            manager.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.spmeFiberConditioningOffline.BackColor = SystemColors.Control;
            manager.ApplyResources(this.spmeFiberConditioningOffline, "spmeFiberConditioningOffline");
            this.spmeFiberConditioningOffline.Name = "spmeFiberConditioningOffline";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.Controls.Add(this.tableLayoutPanel1);
            base.Name = "SPMEFiberConditioningOfflineDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.GroupBox.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public Brimerel.TriPlusII.Controls.SPMEFiberConditioningOffline MainControl
        {
            get
            {
                return this.spmeFiberConditioningOffline;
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
