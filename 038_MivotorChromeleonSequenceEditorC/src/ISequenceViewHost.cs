using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Interface between a <see cref="SequenceView">sequence view</see>
    /// and its host.  For example, a sequence view may be hosted in a
    /// Mivotor.Chromeleon.ChromeleonSequenceView.SequenceView.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface ISequenceViewHost : IMultiMessageBarController
    {
        /// <summary>Is the host being closed?</summary>
        bool IsClosing { get; }

        /// <summary>Does the host allow messages?</summary>
        bool AllowMessages { get; }

        /// <summary>Currently selected sequence.</summary>
        ISequence SelectedSequence { get; set; }

        /// <summary>Request that the view of the currently <see cref="SelectedSequence"/> be reloaded.</summary>        
        void RefreshView();
    }
}
