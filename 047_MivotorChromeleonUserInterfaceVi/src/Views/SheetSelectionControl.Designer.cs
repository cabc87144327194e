#pragma warning disable SA1200
#pragma warning disable SA1300
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  /// <inheritdoc />
  partial class SheetSelectionControl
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
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager( typeof( SheetSelectionControl ) );
      this.SuspendLayout();
      // 
      // SheetSelectionControl
      // 
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "SheetSelectionControl";
      this.ResumeLayout( false );
    }
  }
}
#pragma warning restore SA1300
#pragma warning restore SA1200
