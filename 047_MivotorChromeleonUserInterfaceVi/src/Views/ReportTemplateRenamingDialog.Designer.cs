#region

using ComponentResourceManager = System.ComponentModel.ComponentResourceManager;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  /// <inheritdoc />
  partial class ReportTemplateRenamingDialog
  {
    /// <inheritdoc />
    private System.ComponentModel.IContainer components = null;

    /// <inheritdoc />
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( this.components != null ) )
      {
        this.components.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <inheritdoc />
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources =
        new ComponentResourceManager( typeof( ReportTemplateRenamingDialog ) );
      this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.errorProvider = new System.Windows.Forms.ErrorProvider( this.components );
      this.simpleBackgroundPanel.SuspendLayout();
      ( ( System.ComponentModel.ISupportInitialize )this.errorProvider ).BeginInit();
      this.SuspendLayout();
      // 
      // simpleBackgroundPanel
      // 
      this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb( 231, 243, 255 );
      this.simpleBackgroundPanel.Controls.Add( this.buttonCancel );
      this.simpleBackgroundPanel.Controls.Add( this.buttonOK );
      this.simpleBackgroundPanel.Controls.Add( this.textBoxName );
      this.simpleBackgroundPanel.Controls.Add( this.labelName );
      resources.ApplyResources( this.simpleBackgroundPanel, "simpleBackgroundPanel" );
      this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
      this.simpleBackgroundPanel.Office2007ColorSchema = ( ( Syncfusion.Windows.Forms.Office2007Theme )( -1 ) );
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources( this.buttonCancel, "buttonCancel" );
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler( this.OnCancelButtonClicked );
      // 
      // buttonOK
      // 
      resources.ApplyResources( this.buttonOK, "buttonOK" );
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler( this.OnOKButtonClicked );
      // 
      // textBoxName
      // 
      resources.ApplyResources( this.textBoxName, "textBoxName" );
      this.textBoxName.Name = "textBoxName";
      this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler( this.OnValidating );
      this.textBoxName.Validated += new System.EventHandler( this.OnValidated );
      // 
      // labelName
      // 
      resources.ApplyResources( this.labelName, "labelName" );
      this.labelName.Name = "labelName";
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // ReportTemplateRenamingDialog
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add( this.simpleBackgroundPanel );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ReportTemplateRenamingDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.simpleBackgroundPanel.ResumeLayout( false );
      this.simpleBackgroundPanel.PerformLayout();
      ( ( System.ComponentModel.ISupportInitialize )this.errorProvider ).EndInit();
      this.ResumeLayout( false );

    }

    private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.ErrorProvider errorProvider;
  }
}
