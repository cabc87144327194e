// Written from the callers in 034 (the sequence layout editor's preview): the worker thread of PreviewSequenceWorker,
// whose start requests PreviewSequenceWorker.cs queues.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class PreviewSequenceWorker
    {
        /// <summary>The caches the last two previews' items live in: the one shown may still be drawn while the next is built,
        /// so a cache is disposed only when the preview after the next one is built.</summary>
        private ItemCache m_PreviewCache;
        private ItemCache m_PreviousPreviewCache;

        /// <summary>
        /// Waits for a start request, builds the preview injections of the requested layout (the procedure's stored one,
        /// or the serialized layout handed over) in a cache of its own, and reports them with the start positions the layout
        /// may use; an error is reported instead of a preview.
        /// </summary>
        private void RunPreviewWorker()
        {
            while (true)
            {
                m_PreviewEvent.WaitOne();
                IsRunning = true;
                WorkerFinishedEventArgs result;
                ItemCache expiredCache = m_PreviousPreviewCache;
                m_PreviousPreviewCache = m_PreviewCache;
                m_PreviewCache = new ItemCache();
                try
                {
                    using (new CacheScope(m_PreviewCache))
                    {
                        ISequenceLayout layout = ReadLayout();
                        IList<IInjection> injections = layout.CreateInjectionList(new Sequence(), m_NumberOfSamples, m_RackPositions, m_StartPosition).ToList();
                        bool needsStartPosition = m_RackPositions != null && layout.NeedsStartPositions(m_RackPositions);
                        IList<string> availablePositions = m_RackPositions == null ? new List<string>() : layout.GetAvailableStartPositions(m_RackPositions);
                        result = new WorkerFinishedEventArgs(new BindingList<IInjection>(injections), availablePositions, needsStartPosition);
                    }
                }
                catch (Exception error)
                {
                    result = new WorkerFinishedEventArgs(error);
                }
                finally
                {
                    if (expiredCache != null)
                    {
                        expiredCache.Dispose();
                    }
                    IsRunning = false;
                }
                m_EventManager.RaiseEvent(this, result);
            }
        }

        /// <summary>The layout of the request: read from the serialized layout when one was handed over, else the stored procedure's.</summary>
        private ISequenceLayout ReadLayout()
        {
            if (!string.IsNullOrEmpty(m_SerializedLayout))
            {
                var document = new XmlDocument();
                document.LoadXml(m_SerializedLayout);
                var layout = new SequenceLayout(m_SerializationId);
                return new CmDataReader(document, new[] { typeof(SequenceLayout) }).Source.ReadObject<ISequenceLayout>(m_SerializationId, layout, true);
            }
            var procedure = (IProcedure)ItemCache.GetItem(m_ProcedureUrl);
            return procedure.SequenceDefinition.Layout;
        }
    }
}
