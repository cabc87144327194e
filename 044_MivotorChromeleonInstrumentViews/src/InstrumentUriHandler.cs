/*
 * Resolves an instrument URI to an instrument and opens that instrument's view window with all
 * toolbars and tabs shown. The lookup goes through an access object that is created on first use.
 * Any lookup failure, including an unknown instrument, is rethrown as a UriActivationException
 * that carries only the original message.
 */
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class InstrumentUriHandler : IActivateObject
    {

        /// <summary>
        /// Shows the view of the instrument with the specified Uri in a window.
        /// </summary>
        /// <param name="uri">The URI of the instrument to display.</param>
        public void ActivateObject(Uri uri)
        {
            IInstrument instrument = null;
            try
            {
                // The return value of TryFindInstrument is ignored. A null instrument is the
                // failure signal, and the throw below turns it into the same exception type as a
                // lookup error.
                InstrumentAccess.TryFindInstrument(uri, out instrument);
                if (instrument == null)
                {
                    throw new InvalidOperationException(Properties.Resources.UnknownInstrument);
                }
            }
            catch (Exception ex)
            {
                throw new UriActivationException(ex.Message);
            }

            InstrumentViewFormManager.Instance.ShowInstrumentView(
                instrument,
                string.Empty,
                InstrumentView.ToolbarVisibilityOptions.All,
                InstrumentView.TabVisibilityOptions.All,
                string.Empty);
        }

        private IInstrumentAccess InstrumentAccess
        {
            get
            {
                // Created on first access and kept for the life of this handler.
                if (m_InstrumentAccess == null)
                {
                    m_InstrumentAccess = new InstrumentAccess();
                }

                return m_InstrumentAccess;
            }
        }

        private IInstrumentAccess m_InstrumentAccess;

    }
}
