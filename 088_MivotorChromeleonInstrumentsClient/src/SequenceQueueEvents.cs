using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>A sequence of an instrument's queue as the client shows it: the sequence and its downloaded copy.</summary>
    public partial interface ISequenceQueueUiItem
    {
        /// <summary>The sequence queued (in its data vault).</summary>
        Uri SequenceUri { get; }

        /// <summary>The copy of the sequence the instrument runs, when it was downloaded (null otherwise).</summary>
        Uri DownloadUri { get; }

        /// <summary>Where the sequence stands in the instrument's queue.</summary>
        Mivotor.InstrumentServerInterfaces.SequenceQueueItemState RunState { get; }
    }

    /// <summary>A sequence of an instrument's queue that moved between its vault and the instrument (downloaded, uploaded).</summary>
    public class SequenceTransitEventArgs : EventArgs
    {
        public SequenceTransitEventArgs(Uri sequenceUri, Uri downloadUri, SequenceTransitState transitState)
        {
            SequenceUri = sequenceUri;
            DownloadUri = downloadUri;
            TransitState = transitState;
        }

        public Uri SequenceUri { get; private set; }

        public Uri DownloadUri { get; private set; }

        public SequenceTransitState TransitState { get; private set; }
    }

    /// <summary>
    /// Where a queued sequence stands on its way through the instrument: prepared, started, opened there
    /// (its downloaded copy), ended; downloaded to and uploaded from the instrument.
    /// </summary>
    public enum SequenceTransitState
    {
        Prepare,
        Start,
        Open,
        End,
        Downloaded,
        Uploaded,
    }

    /// <summary>An injection of a running sequence that changed (started, finished).</summary>
    public class InjectionChangedEventArgs : EventArgs
    {
        public InjectionChangedEventArgs(Uri injectionUri)
        {
            InjectionUri = injectionUri;
        }

        public Uri InjectionUri { get; private set; }
    }

    /// <summary>Injections of a running sequence that changed together (for example those being prepared).</summary>
    public class InjectionsChangedEventArgs : EventArgs
    {
        public InjectionsChangedEventArgs(IEnumerable<Uri> injectionUris)
        {
            InjectionUris = new List<Uri>(injectionUris);
        }

        public IList<Uri> InjectionUris { get; private set; }
    }
}
