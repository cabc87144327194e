namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  partial class SelectInjCondControl
  {
    #region --- private Members ---

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panel1;
    private SetupControl setupControl;
    private System.Windows.Forms.Label labelCondition;
    private Mivotor.Common.Controls.SeparatorLine separatorLineInjections;
    #endregion

    #region --- Component Designer generated code ---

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectInjCondControl));
      this.panel1 = new System.Windows.Forms.Panel();
      this.labelCondition = new System.Windows.Forms.Label();
      this.separatorLineInjections = new Mivotor.Common.Controls.SeparatorLine();
      this.setupControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SetupControl();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.Transparent;
      this.panel1.Controls.Add(this.setupControl);
      this.panel1.Controls.Add(this.labelCondition);
      this.panel1.Controls.Add(this.separatorLineInjections);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // labelCondition
      // 
      resources.ApplyResources(this.labelCondition, "labelCondition");
      this.labelCondition.BackColor = System.Drawing.Color.Transparent;
      this.labelCondition.Name = "labelCondition";
      // 
      // separatorLineInjections
      // 
      resources.ApplyResources(this.separatorLineInjections, "separatorLineInjections");
      this.separatorLineInjections.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineInjections.Image = null;
      this.separatorLineInjections.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineInjections.Name = "separatorLineInjections";
      this.separatorLineInjections.TabStop = false;
      // 
      // setupControl
      // 
      resources.ApplyResources(this.setupControl, "setupControl");
      this.setupControl.DataSource = null;
      this.setupControl.InjectionList = null;
      this.setupControl.Name = "setupControl";
      this.setupControl.OptionName = "Print";
      this.setupControl.ReadOnly = false;
      // 
      // SelectInjCondControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel1);
      this.Name = "SelectInjCondControl";
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion
    #endregion
  }
}
