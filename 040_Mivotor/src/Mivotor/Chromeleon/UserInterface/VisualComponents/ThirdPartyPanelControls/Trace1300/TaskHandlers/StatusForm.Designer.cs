namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    partial class StatusForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private Brimerel.GCMS.Hermes.Controls.Status.MainStatusControl mainStatusControl1;
        private System.Windows.Forms.TabPage tabPageDetectors;
        private System.Windows.Forms.TabPage tabPageTemps;
        private Brimerel.GCMS.Hermes.Controls.Status.TemperatureStatusControl temperatureStatusControl1;
        private System.Windows.Forms.TabPage tabPageFlows;
        private Brimerel.GCMS.Hermes.Controls.Status.FlowStatusControl flowStatusControl1;
        private System.Windows.Forms.TabPage tabPagePressures;
        private System.Windows.Forms.Panel panel1;
        private Brimerel.GCMS.Hermes.Controls.Status.DetectorStatusControl detectorStatusControl1;
        private Brimerel.GCMS.Hermes.Controls.Status.PressureStatusControl pressureStatusControl1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.mainStatusControl1 = new Brimerel.GCMS.Hermes.Controls.Status.MainStatusControl();
            this.tabPageDetectors = new System.Windows.Forms.TabPage();
            this.detectorStatusControl1 = new Brimerel.GCMS.Hermes.Controls.Status.DetectorStatusControl();
            this.tabPageTemps = new System.Windows.Forms.TabPage();
            this.temperatureStatusControl1 = new Brimerel.GCMS.Hermes.Controls.Status.TemperatureStatusControl();
            this.tabPageFlows = new System.Windows.Forms.TabPage();
            this.flowStatusControl1 = new Brimerel.GCMS.Hermes.Controls.Status.FlowStatusControl();
            this.tabPagePressures = new System.Windows.Forms.TabPage();
            this.pressureStatusControl1 = new Brimerel.GCMS.Hermes.Controls.Status.PressureStatusControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageDetectors.SuspendLayout();
            this.tabPageTemps.SuspendLayout();
            this.tabPageFlows.SuspendLayout();
            this.tabPagePressures.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageDetectors);
            this.tabControl1.Controls.Add(this.tabPageTemps);
            this.tabControl1.Controls.Add(this.tabPageFlows);
            this.tabControl1.Controls.Add(this.tabPagePressures);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.mainStatusControl1);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // mainStatusControl1
            // 
            resources.ApplyResources(this.mainStatusControl1, "mainStatusControl1");
            this.mainStatusControl1.Name = "mainStatusControl1";
            // 
            // tabPageDetectors
            // 
            this.tabPageDetectors.Controls.Add(this.detectorStatusControl1);
            resources.ApplyResources(this.tabPageDetectors, "tabPageDetectors");
            this.tabPageDetectors.Name = "tabPageDetectors";
            this.tabPageDetectors.UseVisualStyleBackColor = true;
            // 
            // detectorStatusControl1
            // 
            resources.ApplyResources(this.detectorStatusControl1, "detectorStatusControl1");
            this.detectorStatusControl1.Name = "detectorStatusControl1";
            // 
            // tabPageTemps
            // 
            this.tabPageTemps.Controls.Add(this.temperatureStatusControl1);
            resources.ApplyResources(this.tabPageTemps, "tabPageTemps");
            this.tabPageTemps.Name = "tabPageTemps";
            this.tabPageTemps.UseVisualStyleBackColor = true;
            // 
            // temperatureStatusControl1
            // 
            resources.ApplyResources(this.temperatureStatusControl1, "temperatureStatusControl1");
            this.temperatureStatusControl1.Name = "temperatureStatusControl1";
            // 
            // tabPageFlows
            // 
            this.tabPageFlows.Controls.Add(this.flowStatusControl1);
            resources.ApplyResources(this.tabPageFlows, "tabPageFlows");
            this.tabPageFlows.Name = "tabPageFlows";
            this.tabPageFlows.UseVisualStyleBackColor = true;
            // 
            // flowStatusControl1
            // 
            resources.ApplyResources(this.flowStatusControl1, "flowStatusControl1");
            this.flowStatusControl1.Name = "flowStatusControl1";
            // 
            // tabPagePressures
            // 
            this.tabPagePressures.Controls.Add(this.pressureStatusControl1);
            resources.ApplyResources(this.tabPagePressures, "tabPagePressures");
            this.tabPagePressures.Name = "tabPagePressures";
            this.tabPagePressures.UseVisualStyleBackColor = true;
            // 
            // pressureStatusControl1
            // 
            resources.ApplyResources(this.pressureStatusControl1, "pressureStatusControl1");
            this.pressureStatusControl1.Name = "pressureStatusControl1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // StatusForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatusForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.StatusForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageDetectors.ResumeLayout(false);
            this.tabPageTemps.ResumeLayout(false);
            this.tabPageFlows.ResumeLayout(false);
            this.tabPagePressures.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
