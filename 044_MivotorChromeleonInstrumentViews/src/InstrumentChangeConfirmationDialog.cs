using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;

// ReSharper disable LocalizableElement
namespace Mivotor.Chromeleon.InstrumentViews
{
    internal partial class InstrumentChangeConfirmationDialog : Form
    {
        readonly string m_Text;

        public InstrumentChangeConfirmationDialog()
        {
            InitializeComponent();
            // The designer text is captured once as a format template with the instrument name as
            // {0}. Each call then starts from the template, not from a previous call's text.
            m_Text = m_LabelText.Text;
        }

        /// <summary>
        /// Displays a message box to the user for confirmation that they want to proceed with 
        /// switching to a new instrument. The message includes the names of any other sequences
        /// that are attached to the current instrument.
        /// </summary>
        /// <returns>DialogResult.Yes or DialogResult.No if the user has responded to the message.</returns>
        public DialogResult ShowDialog(IList<Uri> sequenceUris, IInstrument newInstrument)
        {
            if (sequenceUris == null) throw new ArgumentNullException("sequenceUris");
            if (newInstrument == null) throw new ArgumentNullException("newInstrument");

            SetDialogText(sequenceUris, newInstrument);
            SetDialogSize();

            // The result comes from the designer buttons: OK from the accept button, Cancel from
            // the cancel button or Escape.
            return ShowDialog();
        }

        private void SetDialogText(IList<Uri> sequenceUris, IInstrument newInstrument)
        {
            m_LabelText.Text = string.Format(CultureInfo.CurrentCulture, m_Text, newInstrument.Name) + Environment.NewLine;
            int sequenceCount = 0;
            for (int i = 0; i < sequenceUris.Count; i++)
            {
                var sequenceUri = sequenceUris[i];
                Chromeleon.Data.ISequence sequence;
                // URIs that don't resolve to a sequence, and sequences already on the new
                // instrument, are skipped and don't count toward the limit.
                if (!sequenceUri.TryGetSequence(out sequence))
                {
                    continue;
                }

                var sequenceAttachedToNewInstrument = InstrumentUri.IsUriMatch(newInstrument.ApplicationUri, sequence.InstrumentUri);
                if (sequenceAttachedToNewInstrument)
                {
                    continue; 
                }

                m_LabelText.Text += Environment.NewLine + sequence.Name;
                sequenceCount++;

                // At most five names are listed. ". . ." is added when any URI remains after the
                // fifth, whether or not it would have been listed.
                if (sequenceCount == 5)
                {
                    if (i < sequenceUris.Count - 1)
                    {
                        m_LabelText.Text += Environment.NewLine + ". . .";
                    }
                    break;
                }
            }
            // <Name at index one> <newline> <empty string> <newline> "Do you wish to proceed?
            m_LabelText.Text += Environment.NewLine + " ";
        }

        private void SetDialogSize()
        {
            var g = m_LabelText.CreateGraphics();
            SizeF textSize = g.MeasureString(m_LabelText.Text, m_LabelText.Font);

            // The +1 covers the fractional part lost by the cast. The form only grows. Example:
            // text 250.4 px wide in a 200 px label gives 251, so the form becomes 51 px wider.
            int newLabelWidth = (int)textSize.Width + 1;
            if (newLabelWidth > m_LabelText.Width)
            {
                //If needed, widen the form, otherwise label text cuts off
                int requiredWidthIncrease = newLabelWidth - m_LabelText.Width;
                Width = Width + requiredWidthIncrease;
            }

            int newLabelHeight = (int)textSize.Height + 1;
            if (newLabelHeight > m_LabelText.Height)
            {
                int requiredHeightIncrease = newLabelHeight - m_LabelText.Height;
                Height = Height + requiredHeightIncrease;
            }
        }
    }
}
