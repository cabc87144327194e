/*
 * Dialog that asks for a new report template name, starting from the old one. Pressing OK runs
 * WinForms validation on the text box. That validation checks the name against the parent item and
 * shows any error next to the box. NewName is stored only if validation passes. Callers read
 * NewName after the dialog closes with DialogResult.OK.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using Mivotor.Chromeleon.CommonControls.WizardControl;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Common.Controls;
  using Syncfusion.Windows.Forms;

  /// <inheritdoc />
  public partial class ReportTemplateRenamingDialog : Office2007Form
  {
    #region Private Fields

    /// <inheritdoc />
    private IParentItem m_ParentItem;

    /// <inheritdoc />
    private string m_NewName;

    /// <inheritdoc />
    private string m_OldName;
    #endregion

    #region Constructors and Destructors

    /// <inheritdoc />
    private ReportTemplateRenamingDialog()
    {
      // Every public constructor chains here so the designer controls exist before fields or the
      // text box are set.
      this.InitializeComponent();
    }

    /// <summary>
    ///   The constructor.
    /// </summary>
    /// <param name="parentItem">
    ///   <para>The parent item which contains the report schemes.</para>
    /// </param>
    /// <param name="oldName">
    ///   <para>The old name of the report scheme.</para>
    /// </param>
    public ReportTemplateRenamingDialog( IParentItem parentItem,
                                         string      oldName ) : this()
    {
      this.m_ParentItem = parentItem;
      this.m_OldName = oldName;
      // Pre-fills the box with the old name; CheckItemName lets that exact value pass without a
      // check.
      this.textBoxName.Text = oldName;
    }
    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets the new name of the report scheme.
    /// </summary>
    public string NewName
    {
      get
      {
        return this.m_NewName;
      }
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    private bool CheckItemName( string name )
    {
      try
      {
        // The comparison is case-sensitive, so changing only the casing still goes through the
        // parent item check.
        if( !name.Equals( this.m_OldName ) )
        {
          WizardHelper.CheckItemName( this.m_ParentItem,
                                      ItemTypeId.ReportDefinition,
                                      name,
                                      false );
        }
      }
      catch( System.ArgumentException exception )
      {
        // A rejected name shows the exception message beside the text box, and the false result
        // cancels validation.
        this.errorProvider.SetError( this.textBoxName,
                                     exception.Message );
        return false;
      }
      catch( System.Exception exception )
      {
        // Any other failure is reported through the shared handler and also rejects the name.
        ChromeleonExceptionHandler.ReportError( exception );
        return false;
      }

      return true;
    }

    /// <inheritdoc />
    private void OnCancelButtonClicked( object?      sender,
                                        System.EventArgs e )
    {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }

    /// <inheritdoc />
    private void OnOKButtonClicked( object?      sender,
                                    System.EventArgs e )
    {
      // ValidateChildren fires OnValidating; if it fails, the dialog stays open and NewName keeps
      // its previous value.
      if( this.ValidateChildren() )
      {
        this.m_NewName = this.textBoxName.Text;
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.Close();
      }
    }

    /// <inheritdoc />
    private void OnValidated( object?      sender,
                              System.EventArgs e )
    {
      // Removes the error icon once the text passes validation.
      this.errorProvider.Clear();
    }

    /// <inheritdoc />
    private void OnValidating( object?                      sender,
                               System.ComponentModel.CancelEventArgs e )
    {
      e.Cancel = !this.CheckItemName( this.textBoxName.Text );
    }
    #endregion
  }
}
