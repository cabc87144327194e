namespace Mivotor.AdminConsole.UserManager.Policies.Global.Reporting
{
    internal partial class UserTemplatesLocationPolicyControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
		
		#region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserTemplatesLocationPolicyControl));
      this.buttonResultCharts = new System.Windows.Forms.Button();
      this.textBoxResultCharts = new System.Windows.Forms.TextBox();
      this.labelResultCharts = new System.Windows.Forms.Label();
      this.buttonPlots = new System.Windows.Forms.Button();
      this.textBoxPlots = new System.Windows.Forms.TextBox();
      this.labelPlots = new System.Windows.Forms.Label();
      this.buttonReportTables = new System.Windows.Forms.Button();
      this.textBoxReportTables = new System.Windows.Forms.TextBox();
      this.labelReportTables = new System.Windows.Forms.Label();
      this.buttonReportTemplates = new System.Windows.Forms.Button();
      this.textBoxReportTemplates = new System.Windows.Forms.TextBox();
      this.labelReportTemplates = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // buttonResultCharts
      // 
      resources.ApplyResources(this.buttonResultCharts, "buttonResultCharts");
      this.buttonResultCharts.Name = "buttonResultCharts";
      this.buttonResultCharts.UseVisualStyleBackColor = true;
      this.buttonResultCharts.Click += new System.EventHandler(this.OnObjectPickerButtonClick);
      // 
      // textBoxResultCharts
      // 
      resources.ApplyResources(this.textBoxResultCharts, "textBoxResultCharts");
      this.textBoxResultCharts.Name = "textBoxResultCharts";
      this.textBoxResultCharts.TextChanged += new System.EventHandler(this.OnTextChanged);
      // 
      // labelResultCharts
      // 
      resources.ApplyResources(this.labelResultCharts, "labelResultCharts");
      this.labelResultCharts.Name = "labelResultCharts";
      // 
      // buttonPlots
      // 
      resources.ApplyResources(this.buttonPlots, "buttonPlots");
      this.buttonPlots.Name = "buttonPlots";
      this.buttonPlots.UseVisualStyleBackColor = true;
      this.buttonPlots.Click += new System.EventHandler(this.OnObjectPickerButtonClick);
      // 
      // textBoxPlots
      // 
      resources.ApplyResources(this.textBoxPlots, "textBoxPlots");
      this.textBoxPlots.Name = "textBoxPlots";
      this.textBoxPlots.TextChanged += new System.EventHandler(this.OnTextChanged);
      // 
      // labelPlots
      // 
      resources.ApplyResources(this.labelPlots, "labelPlots");
      this.labelPlots.Name = "labelPlots";
      // 
      // buttonReportTables
      // 
      resources.ApplyResources(this.buttonReportTables, "buttonReportTables");
      this.buttonReportTables.Name = "buttonReportTables";
      this.buttonReportTables.UseVisualStyleBackColor = true;
      this.buttonReportTables.Click += new System.EventHandler(this.OnObjectPickerButtonClick);
      // 
      // textBoxReportTables
      // 
      resources.ApplyResources(this.textBoxReportTables, "textBoxReportTables");
      this.textBoxReportTables.Name = "textBoxReportTables";
      this.textBoxReportTables.TextChanged += new System.EventHandler(this.OnTextChanged);
      // 
      // labelReportTables
      // 
      resources.ApplyResources(this.labelReportTables, "labelReportTables");
      this.labelReportTables.Name = "labelReportTables";
      // 
      // buttonReportTemplates
      // 
      resources.ApplyResources(this.buttonReportTemplates, "buttonReportTemplates");
      this.buttonReportTemplates.Name = "buttonReportTemplates";
      this.buttonReportTemplates.UseVisualStyleBackColor = true;
      this.buttonReportTemplates.Click += new System.EventHandler(this.OnObjectPickerButtonClick);
      // 
      // textBoxReportTemplates
      // 
      resources.ApplyResources(this.textBoxReportTemplates, "textBoxReportTemplates");
      this.textBoxReportTemplates.Name = "textBoxReportTemplates";
      this.textBoxReportTemplates.TextChanged += new System.EventHandler(this.OnTextChanged);
      // 
      // labelReportTemplates
      // 
      resources.ApplyResources(this.labelReportTemplates, "labelReportTemplates");
      this.labelReportTemplates.Name = "labelReportTemplates";
      // 
      // UserTemplatesLocationPolicyControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.buttonResultCharts);
      this.Controls.Add(this.textBoxResultCharts);
      this.Controls.Add(this.labelResultCharts);
      this.Controls.Add(this.buttonPlots);
      this.Controls.Add(this.textBoxPlots);
      this.Controls.Add(this.labelPlots);
      this.Controls.Add(this.buttonReportTables);
      this.Controls.Add(this.textBoxReportTables);
      this.Controls.Add(this.labelReportTables);
      this.Controls.Add(this.buttonReportTemplates);
      this.Controls.Add(this.textBoxReportTemplates);
      this.Controls.Add(this.labelReportTemplates);
      this.Name = "UserTemplatesLocationPolicyControl";
      this.ResumeLayout(false);
      this.PerformLayout();

        }

		#endregion

    private System.Windows.Forms.Button buttonResultCharts;
    private System.Windows.Forms.TextBox textBoxResultCharts;
    private System.Windows.Forms.Label labelResultCharts;
    private System.Windows.Forms.Button buttonPlots;
    private System.Windows.Forms.TextBox textBoxPlots;
    private System.Windows.Forms.Label labelPlots;
    private System.Windows.Forms.Button buttonReportTables;
    private System.Windows.Forms.TextBox textBoxReportTables;
    private System.Windows.Forms.Label labelReportTables;
    private System.Windows.Forms.Button buttonReportTemplates;
    private System.Windows.Forms.TextBox textBoxReportTemplates;
    private System.Windows.Forms.Label labelReportTemplates;
  }
}
