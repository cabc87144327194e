// Stands in for the instrument access of the instruments client (its connections to the instruments
// of the instrument servers, found through discovery). No instrument server runs with this build, so
// the access reaches no instrument.
using System;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public interface IInstrumentAccess
    {
        /// <summary>The instrument published at the address, or null when this client reaches none there.</summary>
        IInstrument GetInstrument(Uri publishedTransportUri);
    }

    public class InstrumentAccess : IInstrumentAccess
    {
        public IInstrument GetInstrument(Uri publishedTransportUri)
        {
            if (publishedTransportUri == null)
            {
                throw new ArgumentNullException(nameof(publishedTransportUri));
            }
            return null;
        }
    }
}
