/*
 * Shows an error as a short message with an icon, plus a collapsible text box with details built
 * from the exception and its inner exceptions. ShowExceptionDetails fills both texts and keeps a
 * parent TableLayoutPanel. Load records the control's height, and each toggle of the details
 * button grows or shrinks the parent's first row by 300 minus that height. The copy button puts
 * the details on the clipboard, through a temporary STA thread when the caller is not on one.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;

namespace Mivotor.BackupRestore.UI.UserControls
{
	public partial class ExceptionDetails : UserControl
	{
		public ExceptionDetails()
		{
			InitializeComponent();
		}

		#region Properties

		public string ShortErrorMessage
		{
			get
			{
				return lblShortErrorMessage.Text;
			}
			private set
			{
				lblShortErrorMessage.Text = value;
				// Setting the short message also shows the error icon.
				m_ErrorIcon.Image = Resources.Error_32x32;
			}
		}

		public string DetailedErrorMessage
		{
			get
			{
				return errorMessage.Text;
			}
			private set
			{
				errorMessage.Text = value;
			}
		}

		public bool ShowingDetails { get; set; }
		/// <summary>
		/// Captured once in Load, so expand and collapse add and subtract the same amount.
		/// </summary>
		private int OriginalHeight { get; set; }

		private TableLayoutPanel TopParent { get; set; }

		#endregion

		#region Public

		internal void ShowExceptionDetails(TableLayoutPanel topParent, Exception ex)
		{
			ShowExceptionDetails(topParent, "Exception has been caught!", ex);
		}

		/// <summary>
		/// Keeps the layout to resize when details are toggled, then makes the control visible. An
		/// error without an exception (an item the engine could not retrieve) has no details.
		/// </summary>
		internal void ShowExceptionDetails(TableLayoutPanel topParent, string errorMsg, Exception ex)
		{
			TopParent = topParent;
			ShortErrorMessage = errorMsg;
			SetDetailedMessage(ex);

			if (!Visible)
			{
				Visible = true;
			}
		}

		#endregion

		#region Private

		private void ExpandDetails()
		{
			btnDetails.Text = Resources.HideDetails;
			panelErrorDetails.Visible = true;

			if (TopParent != null)
			{
				// With a recorded height of 120 the row grows by 180, and CollapseDetails takes
				// the same 180 back, so the two must alternate to restore the row's height.
				TopParent.RowStyles[0].Height += 300 - OriginalHeight;
			}
		}

		private void CollapseDetails()
		{
			btnDetails.Text = Resources.ViewDetails;
			panelErrorDetails.Visible = false;

			if (TopParent != null)
			{
				TopParent.RowStyles[0].Height -= 300 - OriginalHeight;
			}
		}

		private void SetDetailedMessage(Exception ex)
		{
			StringBuilder builder = new StringBuilder();

			// Import and export errors from the engine get item context lines ahead of the
			// exception text.
			if (ex is CmImportException)
			{
				builder.Append("Item name: " + ((CmImportException)ex).ItemName);
				builder.AppendLine();
				builder.Append("Item type: " + ((CmImportException)ex).ItemType);
				builder.AppendLine();
				builder.Append("Archived item filename: " + ((CmImportException)ex).ArchivedItemFilename);
				builder.AppendLine();
			}
			else if (ex is CmExportException)
			{
				builder.Append("Current item: " + ((CmExportException) ex).ItemUri);
				builder.AppendLine();
				builder.Append("Item type: " + ((CmExportException)ex).ItemType);
				builder.AppendLine();
			}

			// Each exception in the inner chain adds its message, a blank line and its stack
			// trace, outermost first; a null exception leaves the text empty.
			while (ex != null)
			{
				builder.AppendLine(ex.Message);
				builder.AppendLine();
				builder.AppendLine(ex.StackTrace);

				ex = ex.InnerException;
			}

			DetailedErrorMessage = builder.ToString();
		}

		private void ErrorDetails_Load(object sender, EventArgs e)
		{
			OriginalHeight = Height;
			if (ShowingDetails)
			{
				panelErrorDetails.Visible = true;
				btnDetails.Text = Resources.HideDetails;

				if (TopParent != null)
				{
					TopParent.RowStyles[0].Height += 300 - OriginalHeight;
				}
			}
			else
			{
				panelErrorDetails.Visible = false;
				btnDetails.Text = Resources.ViewDetails;
			}
		}

		private void btnDetails_Click(object sender, EventArgs e)
		{
			if (ShowingDetails)
			{
				CollapseDetails();
			}
			else
			{
				ExpandDetails();
			}

			// Flipped after the call, so the branch above acts on the state being left.
			ShowingDetails = !ShowingDetails;
		}

		private void btnCopy_Click(object sender, EventArgs e)
		{
			// The clipboard needs an STA thread. Off one, the text is read here on the calling
			// thread, a background STA thread sets it, and this thread blocks on the event until
			// that thread is done.
			if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
			{
				using (AutoResetEvent resetEvent = new AutoResetEvent(false))
				{
					string text = DetailedErrorMessage;
					Thread thread = new Thread(delegate()
					{
						try
						{
							Clipboard.SetText(text);
						}
						catch
						{
						}
						finally
						{
							// Set in finally so the waiting caller is released even when the
							// clipboard call fails.
							resetEvent.Set();
						}
					});
					thread.TrySetApartmentState(ApartmentState.STA);
					thread.IsBackground = true;
					thread.Start();

					resetEvent.WaitOne();
				}
			}
			else
			{
				try
				{
					Clipboard.SetText(DetailedErrorMessage);
				}
				catch
				{
				}
			}
		}

		#endregion
	}
}
