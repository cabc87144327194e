/*
 * Shows the user name, start time and comment of one signature log entry in labels, under a
 * separator line whose text serves as the header.
 */
namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
  using System.Windows.Forms;

  /// <summary>
  /// This control can be used by client to show the data of a signature transaction log entry.
  /// </summary>
  public partial class SignatureControl : UserControl
  {
    #region Constructor

    public SignatureControl()
    {
      InitializeComponent();
    }

    #endregion
    public string Header
    {
      get
      {
        return separatorLine.Text;
      }
      set
      {
        separatorLine.Text = value;
        // Repaints the separator so that the new header text appears at once.
        separatorLine.Invalidate();
      }
    }

    #region Public methods

    public void Initialize(Mivotor.Chromeleon.Data.ITransactionLogEntry signatureLogEntry)
    {
      // A null entry clears all three labels, so the control can be reused to show a different
      // entry or none.
      if (signatureLogEntry != null)
      {
        labelUserNameValue.Text = signatureLogEntry.User.Name;
        labelDateValue.Text = signatureLogEntry.StartTime.ToString();
        labelCommentValue.Text = signatureLogEntry.Comment;
      }
      else
      {
        labelUserNameValue.Text = string.Empty;
        labelDateValue.Text = string.Empty;
        labelCommentValue.Text = string.Empty;
      }
    }
    #endregion
  }
}
