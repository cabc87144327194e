/*
 * Asks whether a channel should be deleted for all injections or only the current one, defaulting
 * to all. Both bool properties write both radio buttons, so the pair stays opposite. On Load, the
 * form height is adjusted so the wrapped message fits.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
	public partial class DeleteChannelDialog : Form
	{
		public DeleteChannelDialog()
		{
			InitializeComponent();
			pictureBoxIcon.Image = SystemIcons.Question.ToBitmap();
			radioButtonDeleteAll.Checked = true;
			Load += DeleteChannelDialog_Load;
		}

		public DeleteChannelDialog(string message)
			: this()
		{
			Message = message;
		}

		public string Message
		{
			get { return labelMessage.Text; }
			set { labelMessage.Text = value; }
		}

		public bool DeleteForAllInjections
		{
			get { return radioButtonDeleteAll.Checked; }
			set
			{
				radioButtonDeleteAll.Checked = value;
				radioButtonDeleteCurrentOnly.Checked = !value;
			}
		}

		public bool DeleteForCurrentInjectionsOnly
		{
			get { return radioButtonDeleteCurrentOnly.Checked; }
			set
			{
				radioButtonDeleteAll.Checked = !value;
				radioButtonDeleteCurrentOnly.Checked = value;
			}
		}

		private void DeleteChannelDialog_Load(object sender, EventArgs e)
		{
			if(string.IsNullOrEmpty(Message))
				return;

			using(Graphics g = CreateGraphics())
			{
				SizeF size = g.MeasureString(Message, Font, labelMessage.Width);
				// Example: if the message measures 40 px high and the label is 20 px high, Height
				// grows by 40 + 6 − 20 = 26; a shorter message makes the form smaller.
				Height += (int)size.Height + 6 - labelMessage.Height;
			}
		}
	}
}
