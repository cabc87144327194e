using System;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>
    /// The application URI of an instrument: scheme "cm-instrument", the instrument server as host
    /// and the instrument name as path.
    /// </summary>
    public class InstrumentUri
    {
        private const string UriSchemeInstrument = "cm-instrument";

        // The port of the service host whose services publish their addresses in discovery.
        private const int ServiceHostPort = 1325;

        public InstrumentUri(string server, string instrument)
        {
            ApplicationUri = ApplicationUriFromNames(server, instrument);
            PublishedTransportUri = new UriBuilder("net.tcp", server, ServiceHostPort, instrument).Uri;
        }

        /// <summary>The instrument's application URI (cm-instrument://server/instrument).</summary>
        public Uri ApplicationUri { get; private set; }

        /// <summary>The address the instrument's service publishes in discovery.</summary>
        public Uri PublishedTransportUri { get; private set; }

        public static Uri ApplicationUriFromNames(string server, string instrument)
        {
            return new UriBuilder(UriSchemeInstrument, server) { Path = instrument }.Uri;
        }

        /// <summary>
        /// True when both name the same instrument, each given by its application URI or by the
        /// address its service publishes: the same host and the same instrument name.
        /// </summary>
        public static bool IsUriMatch(Uri left, Uri right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }
            return Mivotor.Common.Utilities.UriHelper.IsHostMatch(left.Host, right.Host)
                && string.Equals(Uri.UnescapeDataString(left.AbsolutePath.Trim('/')), Uri.UnescapeDataString(right.AbsolutePath.Trim('/')), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The address the service of the instrument an application URI names publishes; null for a URI that is not an instrument's.</summary>
        public static Uri PublishedTransportUriFromApplicationUri(Uri applicationUri)
        {
            Names names = NamesFromApplicationUri(applicationUri);
            return names == null ? null : new InstrumentUri(names.Server, names.Instrument).PublishedTransportUri;
        }

        /// <summary>Null for a URI that is not an instrument's.</summary>
        /// <summary>Whether the URI names an instrument (cm-instrument://server/instrument).</summary>
        public static bool IsValidApplicationUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && string.Equals(uri.Scheme, UriSchemeInstrument, StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrEmpty(uri.Host) && uri.AbsolutePath.Trim('/').Length > 0;
        }

        public static Names NamesFromApplicationUri(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            if (!string.Equals(uri.Scheme, UriSchemeInstrument, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return new Names(uri.Host, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')));
        }
    }

    /// <summary>The instrument server and instrument an application URI names.</summary>
    public class Names
    {
        public Names(string server, string instrument)
        {
            Server = server;
            Instrument = instrument;
        }

        public string Server { get; private set; }

        public string Instrument { get; private set; }
    }
}
