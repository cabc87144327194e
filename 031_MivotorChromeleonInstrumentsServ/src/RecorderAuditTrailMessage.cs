using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Class RecorderAuditTrailMessage.
    /// </summary>
    class RecorderAuditTrailMessage
    {
        private readonly AuditTrailMessage m_Message;
        private readonly bool m_LogOnlyToInjection;
        private List<Uri> m_TargetInjectionUrls;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderAuditTrailMessage"/> class.
        /// </summary>
        /// <param name="message">Audit trail message.</param>
        /// <param name="targetInjections">Target injections.</param>
        /// <exception cref="System.ArgumentNullException">message</exception>
        public RecorderAuditTrailMessage(AuditTrailMessage message, List<Uri> targetInjections)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The list is kept by reference, not copied; AddTargetInjectionUrl changes the
            // caller's list.
            m_Message = message;
            m_TargetInjectionUrls = targetInjections;
        }

        public RecorderAuditTrailMessage(InstrumentServerMessage pipeMessage)
        {
            if (pipeMessage == null)
            {
                throw new ArgumentNullException(nameof(pipeMessage));
            }

            m_Message = AuditTrailMessageConverter.ToAuditTrailMessage(pipeMessage);
            // Absent from the pipe message means false.
            m_LogOnlyToInjection = pipeMessage.ParameterValue(
                "LogOnlyToInjection", false);
            m_TargetInjectionUrls = AuditTrailMessageConverter.ExtractTargetInjections(pipeMessage);
        }

        public AuditTrailMessage Message
        {
            get
            {
                return m_Message;
            }
        }

        public AuditTrailMessageCategory Category
        {
            get
            {
                return m_Message.Category;
            }
        }

        public bool LogOnlyToInjection
        {
            get
            {
                return m_LogOnlyToInjection;
            }
        }

        public IList<Uri> TargetInjectionUrls
        {
            get
            {
                return m_TargetInjectionUrls;
            }
        }


        public static implicit operator AuditTrailMessage(RecorderAuditTrailMessage recorderMessage)
        {
            return recorderMessage.Message;
        }

        #region Methods

        /// <summary>
        /// Adds a target injection to the message.
        /// </summary>
        /// <param name="injectionUrl">URL of the target injection.</param>
        public void AddTargetInjectionUrl(Uri injectionUrl)
        {
            if (injectionUrl == null)
            {
                throw new ArgumentNullException(nameof(injectionUrl));
            }

            // The first URL added becomes MainTargetInjectionUrl; later ones are added only when
            // not already present.
            if (m_TargetInjectionUrls == null)
            {
                m_TargetInjectionUrls = new List<Uri>(2);
                m_TargetInjectionUrls.Add(injectionUrl);
            }
            else if (!m_TargetInjectionUrls.Contains(injectionUrl))
            {
                m_TargetInjectionUrls.Add(injectionUrl);
            }
        }

        /// <summary>
        /// Get's the target injections of this message.
        /// </summary>
        /// <remarks>
        /// Were it not for the newly created injections during batch runs, the expected behaviour
        /// of this method is: if the item does not exist in the injections input, then it will be
        /// loaded from disk and added to it. This behaviour is expected from items numbers 2, 3 4
        /// of the main target injection (item 1). This is all historical behaviour of this method.
        ///
        /// Due to batches getting clumped together, the above behaviour is useless unless caching
        /// is disabled. We take the assumption that the injections should already be in the
        /// already created list.
        /// </remarks>
        /// <param name="injections">The injection cache of all the injections.</param>
        public IList<IInjection> TargetInjections(
                            IDictionary<Uri, IInjection> injections)
        {
            if (injections == null)
            {
                throw new ArgumentNullException(nameof(injections));
            }

            // Null, not an empty list, tells callers that no targets were ever set.
            if (m_TargetInjectionUrls == null)
            {
                return null;
            }

            var targetInjections = new List<IInjection>(m_TargetInjectionUrls.Count);

            // Transient URLs are skipped, so the result can be shorter than TargetInjectionUrls.
            foreach (var url in m_TargetInjectionUrls.Where(x => !InstrumentDataItemUtilities.IsTransient(x)))
            {
                var injection = GetInjection(url, injections);
                targetInjections.Add(injection);
            }

            return targetInjections;
        }

        /// <summary>
        /// Get's the target injection data source of this message.
        /// </summary>
        /// <remarks>
        /// This is shorthand version of <see cref="TargetInjections"/> when only
        /// the data source is required, which is used in most cases.
        /// </remarks>
        /// <param name="injections">The injection cache of all the injections.</param>
        public IDataSource TargetInjectionDataSource(IDictionary<Uri, IInjection> injections)
        {
            // Null when there are no targets; IsTransient then decides whether null is returned.
            var url = MainTargetInjectionUrl;

            if (injections == null)
            {
                throw new ArgumentNullException(nameof(injections));
            }

            if (InstrumentDataItemUtilities.IsTransient(url))
            {
                return null;
            }

            var injection = GetInjection(url, injections);

            return injection.DataSource;
        }

        #endregion

        /// <summary>
        /// Get the injection from the cache or load it. If newly loaded, the injection will be
        /// added to the injection cache.
        /// </summary>
        /// <param name="injectionUrl">The injection URL.</param>
        /// <param name="injections">The injection cache.</param>
        /// <returns>The loaded or cached injection</returns>
        private IInjection GetInjection(Uri injectionUrl, IDictionary<Uri, IInjection> injections)
        {
            IInjection injection;

            // Only a cache miss loads the injection; the loaded one is added so later messages
            // reuse it.
            if (!injections.TryGetValue(injectionUrl, out injection))
            {
                // Spec (CMDS-107787) requires us explicitly read injection report status for the ClosedInjection trigger and not use the cached version,
                if (this.Message.Category == AuditTrailMessageCategory.ClosedInjection)
                {
                    ItemCache.Reload(injectionUrl, ItemReloadOptions.None);
                }

                injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);
                injections.Add(injectionUrl, injection);
            }

            return injection;
        }

        #region Properties

        /// <summary>
        /// Principal target injection url for this message.
        /// </summary>
        internal Uri MainTargetInjectionUrl
        {
            get
            {
                // Index 0 is the principal target, for example the first URL passed to
                // AddTargetInjectionUrl.
                return (m_TargetInjectionUrls != null &&
                    m_TargetInjectionUrls.Count > 0) ? m_TargetInjectionUrls[0] : null;
            }
        }

        /// <summary>
        /// Gets or create the main target injection.
        /// </summary>
        internal IInjection MainTargetInjection()
        {
            var url = MainTargetInjectionUrl;
            // Does not use or fill any injection cache.
            return InstrumentDataItemUtilities.IsTransient(url) ? null
                : InstrumentDataItemUtilities.GetInjection(url);
        }

        #endregion
    }
}
