#region Using Namespaces

using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Common.Utilities;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common;

#endregion

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    public static class SequenceExtensions
    {
        #region Public Methods

        /// <summary>
        /// Gets the resolved preferred channel.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        public static string GetResolvedPreferredChannel(this ISequence sequence)
        {
            string preferredChannel = string.Empty;

            if (sequence != null)
            {
                preferredChannel = sequence.PreferredChannel;

                // The preferred channel may hold a macro. It is resolved against the first
                // injection's audit trail. With no injection or no audit trail, the unresolved
                // macro text is returned.
                if (AuditTrailUtilities.IsMacro(preferredChannel))
                {
                    IInjection injection = sequence.Injections.FirstOrDefault();

                    if (injection != null)
                    {
                        IAuditTrail auditTrail = injection.AuditTrail;

                        if (auditTrail != null)
                        {
                            // Resolve macro.
                            preferredChannel = AuditTrailUtilities.ResolveMacro(auditTrail, preferredChannel);
                        }
                    }
                }
            }
            return preferredChannel;
        }

        /// <summary>
        /// Preloads header information from all .msd files in the given sequence
        /// asynchronously.
        /// </summary>
        /// <param name="sequence">The sequence to preload the headers for.</param>
        /// <param name="synchronizeInvoker">
        /// A Func that handles the synchronization of the main thread with the
        /// background thread.
        /// </param>
        public static void PreloadMSFileHeaders(this ISequence sequence, Func<Action, bool> synchronizeInvoker)
        {
            if (sequence == null) { throw new ArgumentNullException("sequence"); }

            // Only the first MS raw item of each injection is preloaded, and injections without MS
            // data are skipped. An empty sequence passes an empty set.
            MSFileHeaderPreloader.PreloadFileHeaders(
                sequence.Injections.OfType<IInjection>().Where(inj => inj.MSRawItems.Count > 0).Select(inj => inj.MSRawItems.First()),
                synchronizeInvoker);
        }

        /// <summary>
        /// Returns the injection of the given sequence which corresponds to the
        /// given injection URI, or null if no such injection is found.
        /// </summary>
        /// <remarks>
        /// This works even if the sequence was redirected to a different URI.
        /// In such a case the injection with the original URI inside the sequence
        /// will still be found and returned.
        /// </remarks>
        public static IInjection GetInjectionFromSequence(this ISequence sequence, Uri injectionUri)
        {
            IInjection result = null;

            if (sequence == null) { throw new ArgumentNullException("sequence"); }
            if (injectionUri == null) { throw new ArgumentNullException("injectionUri"); }

            Uri sequenceUrl = injectionUri.ParentUri();
            // A URI without a parent cannot address an injection, so null is returned instead of
            // throwing.
            if (sequenceUrl != null)
            {
                IRedirectInfo redirectInfo;

                bool isCorrectSequence = UriHelper.IsUriMatch(sequenceUrl, sequence.Url);
                // The redirect info is consulted only when the direct URL comparison fails. The
                // parent URI can then match either end of the redirect, so injections addressed by
                // the old or the new sequence URL are both found.
                if (!isCorrectSequence
                    && sequence.TryGetRedirectInfo(out redirectInfo)
                    && redirectInfo != null)
                {
                    isCorrectSequence = UriHelper.IsUriMatch(redirectInfo.RedirectUrl, sequenceUrl)
                        || UriHelper.IsUriMatch(redirectInfo.OriginalUrl, sequenceUrl);
                }

                if (isCorrectSequence)
                {
                    // The lookup uses only the item name, because the parent part of the URI may
                    // differ from sequence.Url after a redirect.
                    string injectionName = injectionUri.ItemName();

                    IInjection tempResult;
                    if (sequence.Injections.TryGetValue(injectionName, out tempResult))
                    {
                        result = tempResult;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Waits for the upload of the sequence to finish, reloading the sequence
        /// whenever it was changed externally.
        /// </summary>
        public static async Task<bool> WaitForUpload(this ISequence sequence, CancellationToken cancellationToken)
                {
                    if (sequence == null)
                    {
                        throw new ArgumentNullException("sequence");
                    }

                    // A sequence that is not downloaded has no pending upload, so the method
                    // reports completion at once without creating a timer.
                    if (!sequence.IsDownloaded())
                    {
                        return true;
                    }

                    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                    {
                        timer.Interval = 1000;

                        // Runs on every tick. A reload picks up upload state changed by another
                        // client, because IsDownloaded would otherwise keep reporting the stale
                        // local copy.
                        Func<bool> predicate = () =>
                        {
                            if (sequence.HasChangedExternally())
                            {
                                sequence.Reload();
                            }
                            return !sequence.IsDownloaded();
                        };

                        // The timer is a Windows Forms timer, so its ticks are raised through the
                        // UI message loop of the thread that created it, and this method should be
                        // called on that thread.
                        return await timer.WaitForTimerAsync(predicate, cancellationToken).ConfigureAwait(false);
                    }
              }

        #endregion
    }
}
