/*
 * Handles the smooth-channel dialog's events: load hands the injection to the action control,
 * closing keeps the dialog open without a result and copies the apply-to-injections choices on OK,
 * and both help paths show the smoothing help topic.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
	public partial class SmoothChannelForm
	{
		private void OnSmoothChannelFormLoad(object sender, EventArgs e)
		{
			ActionControl.Injection = Injection;
		}

		private void OnSmoothChannelFormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.None)
			{
				e.Cancel = true;
			}

			if (DialogResult == DialogResult.OK)
			{
				// Read only on OK, so after Cancel these properties keep their earlier values.
				ApplyAction = m_ApplyToInjectionsControl.ApplyAction;
				InjectionType = m_ApplyToInjectionsControl.InjectionType;
				OverwriteChannel = m_ApplyToInjectionsControl.OverwriteChannel;
			}
		}

		private void OnSmoothChannelFormHelpButtonClicked(object sender, CancelEventArgs e)
		{
			DisplayHelpTopic();
			// Cancelling keeps the form out of help-cursor mode once the topic is shown.
			e.Cancel = true;
		}

		private void OnSmoothChannelFormHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			DisplayHelpTopic();
			hlpevent.Handled = true;
		}
	}
}
