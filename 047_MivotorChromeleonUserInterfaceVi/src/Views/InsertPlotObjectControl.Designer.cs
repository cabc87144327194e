namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class InsertPlotObjectControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private InsertSheetObjectControl insertSheetObjectControl;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertPlotObjectControl));
            this.insertSheetObjectControl = new InsertSheetObjectControl();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // insertSheetObjectControl
            // 
            this.insertSheetObjectControl.AddButtonText = "Add";
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.insertSheetObjectControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.insertSheetObjectControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.insertSheetObjectControl, "insertSheetObjectControl");
            this.insertSheetObjectControl.Name = "insertSheetObjectControl";
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.insertSheetObjectControl);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            // 
            // InsertPlotObjectControl
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.DioICPeviewAdd);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertPlotObjectControl";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
