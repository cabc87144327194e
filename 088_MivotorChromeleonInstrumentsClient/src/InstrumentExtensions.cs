// Written from the callers in 034, 039 and 044 (the instrument server of an instrument).
namespace Mivotor.Chromeleon.Instruments.Client
{
    public static class InstrumentExtensions
    {
        extension(IInstrument instrument)
        {
            /// <summary>The instrument server of the instrument (the host of its application URI); null when it has none.</summary>
            public string ServerName
            {
                get
                {
                    Names names = instrument.ApplicationUri == null ? null : InstrumentUri.NamesFromApplicationUri(instrument.ApplicationUri);
                    return names == null ? null : names.Server;
                }
            }
        }
    }
}
