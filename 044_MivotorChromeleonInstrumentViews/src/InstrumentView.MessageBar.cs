// The rest of InstrumentView that no file of the first commit holds, written from its caller (the Instrument
// setter in InstrumentView.cs points m_MessageBarController at the instrument shown): the instrument's own message
// in the view's instrument message bar, why the instrument cannot be reached.
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView
    {
        private InstrumentMessageBarController m_MessageBarController;

        /// <summary>Shows the error of the instrument it is pointed at (IInstrument.Error) while there is one.</summary>
        private class InstrumentMessageBarController : MultiMessageBarController
        {
            private IInstrument m_Instrument;
            private Guid m_ErrorMessageId;

            public InstrumentMessageBarController(MessageBar messageBar)
                : base(messageBar)
            {
            }

            /// <summary>The instrument whose error is shown; null shows none.</summary>
            public IInstrument Instrument
            {
                get { return m_Instrument; }
                set
                {
                    if (m_Instrument != null)
                        m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                    m_Instrument = value;
                    if (m_Instrument != null)
                        m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                    ShowError();
                }
            }

            private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IInstrument.Error) || e.PropertyName == InstrumentPropertyNames.Connection)
                {
                    if (MessageBar != null && MessageBar.InvokeRequired)
                        MessageBar.BeginInvoke(new Action(ShowError));
                    else
                        ShowError();
                }
            }

            private void ShowError()
            {
                if (m_ErrorMessageId != Guid.Empty)
                {
                    ClearMessage(m_ErrorMessageId);
                    m_ErrorMessageId = Guid.Empty;
                }
                string error = m_Instrument != null ? m_Instrument.Error : null;
                if (!string.IsNullOrEmpty(error))
                    m_ErrorMessageId = AddMessage(error, MessageImportance.Error);
            }
        }
    }
}
