namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    partial class InstrumentConfiguration
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentOnlineNotifier m_InstrumentOnlineNotifier;
        private Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView m_InstrumentSelectorListView;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox m_SelectedOnlineInstrument;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_ConnectionLabel;
        private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentConfiguration));
            this.m_InstrumentOnlineNotifier = new Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentOnlineNotifier(this.components);
            this.m_InstrumentSelectorListView = new Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView();
            this.label3 = new System.Windows.Forms.Label();
            this.m_SelectedOnlineInstrument = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_ConnectionLabel = new System.Windows.Forms.Label();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.formBackgroundPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_InstrumentOnlineNotifier
            // 
            this.m_InstrumentOnlineNotifier.Instrument = null;
            this.m_InstrumentOnlineNotifier.Selector = null;
            // 
            // m_InstrumentSelectorListView
            // 
            resources.ApplyResources(this.m_InstrumentSelectorListView, "m_InstrumentSelectorListView");
            this.m_InstrumentSelectorListView.FullRowSelect = true;
            this.m_InstrumentSelectorListView.Grouping = Mivotor.Chromeleon.UserInterface.InstrumentControls.GroupingOption.Server;
            this.m_InstrumentSelectorListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_InstrumentSelectorListView.HideSelection = false;
            this.m_InstrumentSelectorListView.MultiSelect = false;
            this.m_InstrumentSelectorListView.Name = "m_InstrumentSelectorListView";
            this.m_InstrumentSelectorListView.SelectedInstrument = null;
            this.m_InstrumentSelectorListView.SelectionDelay = 1;
            this.m_InstrumentSelectorListView.UseCompatibleStateImageBehavior = false;
            this.m_InstrumentSelectorListView.View = System.Windows.Forms.View.Details;
            this.m_InstrumentSelectorListView.VisibleColumns = Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView.ColumnOptions.Name;
            this.m_InstrumentSelectorListView.SelectedIndexChanged += new System.EventHandler(this.OnInstrumentSelectorListViewSelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // m_SelectedOnlineInstrument
            // 
            resources.ApplyResources(this.m_SelectedOnlineInstrument, "m_SelectedOnlineInstrument");
            this.m_SelectedOnlineInstrument.Name = "m_SelectedOnlineInstrument";
            this.m_SelectedOnlineInstrument.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // m_ConnectionLabel
            // 
            resources.ApplyResources(this.m_ConnectionLabel, "m_ConnectionLabel");
            this.m_ConnectionLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_ConnectionLabel.Name = "m_ConnectionLabel";
            // 
            // formBackgroundPanel1
            // 
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.formBackgroundPanel1.Controls.Add(this.panel1);
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.m_InstrumentSelectorListView);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.m_ConnectionLabel);
            this.panel1.Controls.Add(this.m_SelectedOnlineInstrument);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Name = "panel1";
            // 
            // InstrumentConfiguration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.formBackgroundPanel1);
            this.DoubleBuffered = true;
            this.Name = "InstrumentConfiguration";
            resources.ApplyResources(this, "$this");
            this.formBackgroundPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
