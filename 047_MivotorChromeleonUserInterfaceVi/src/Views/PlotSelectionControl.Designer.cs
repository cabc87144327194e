#pragma warning disable SA1200
#pragma warning disable SA1300
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  /// <inheritdoc />
  public partial class PlotSelectionControl
  {
    #region Private Fields

    /// <inheritdoc />
    private System.ComponentModel.IContainer components = null;
    #endregion

    #region Public Methods and Operators

    /// <inheritdoc />
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( this.components != null ) )
      {
        this.components.Dispose();
      }

      base.Dispose( disposing );
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager( typeof( PlotSelectionControl ) );
      this.SuspendLayout();
      // 
      // PlotSelectionControl
      // 
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "PlotSelectionControl";
      this.ResumeLayout( false );
    }
    #endregion
  }
}
#pragma warning restore SA1300
#pragma warning restore SA1200
