/*
 * Gives one repetition of a report's auto-repeat area an environment of its own. It has a fresh
 * context, seeded at construction from the parent environment's context and then set to the
 * repetition's injection, channel and optional component or peak. Apart from DataItem and Context,
 * every member forwards to the parent environment, including setters and event subscriptions.
 * Frame state, notifications, error handling and undo therefore remain shared with the report.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// The environment of one repetition of a report's auto-repeat area: the report's environment with a
    /// context of its own, in which the repeated injection, channel and (where given) component or peak are
    /// the current ones; everything else is the report's environment's.
    /// </summary>
    public class AutorepeatObjectDataEnvironment : IDataPresentationEnvironment
    {
        private readonly IDataPresentationEnvironment m_ParentEnvironment;
        /// <summary>
        /// Owned by this environment alone; this context is the only state that differs from the
        /// parent's.
        /// </summary>
        private readonly DataPresentationContext m_Context = new DataPresentationContext();

        public AutorepeatObjectDataEnvironment(IDataPresentationEnvironment parentEnvironment, IDataItem dataItem, IInjection injection, IChannel channel)
        {
            // dataItem, injection and channel are not checked here; a null channel gets an empty
            // channel context below.
            if (parentEnvironment == null)
                throw new ArgumentNullException("parentEnvironment");
            m_ParentEnvironment = parentEnvironment;
            // DataItem is taken as given and is never read from the parent.
            DataItem = dataItem;

            // The other data (the sequence or query, methods, layout) and the list of injections are the report's.
            IDataPresentationContext parentContext = parentEnvironment.Context;
            if (parentContext != null)
            {
                // Context objects are copied only from the concrete DataPresentationContext; any
                // other context implementation contributes only its sample list below.
                var parentData = parentContext as DataPresentationContext;
                if (parentData != null)
                {
                    // Entries are copied once, at construction, so objects added to the parent's
                    // list later are not seen here.
                    foreach (object key in parentData.ContextObjectList.Keys)
                        m_Context.ContextObjectList[key] = parentData.ContextObjectList[key];
                }
                // The repetition shares the report's sample list, so list-level data stays the
                // report's.
                Own.SampleListContextData = parentContext.SampleListContextData;
            }
            // Set after the copy, so the repetition's own injection and channel are the current
            // ones in this context.
            Own.SampleContextData = new SampleContextData(injection);
            Own.ChannelContextData = channel != null ? new ChannelContextData(channel) : new ChannelContextData();
        }

        public AutorepeatObjectDataEnvironment(IDataPresentationEnvironment parentEnvironment, IDataItem dataItem, IInjection injection, IChannel channel, IComponent component)
            : this(parentEnvironment, dataItem, injection, channel)
        {
            // A null component leaves the peak context unset here.
            if (component != null)
                Own.PeakContextData = new PeakContextData(component);
        }

        public AutorepeatObjectDataEnvironment(IDataPresentationEnvironment parentEnvironment, IDataItem dataItem, IInjection injection, IChannel channel, IPeak peak)
            : this(parentEnvironment, dataItem, injection, channel)
        {
            if (peak != null)
                Own.PeakContextData = new PeakContextData(peak);
        }

        /// <summary>
        /// Exposes the concrete context through the interface, so the constructors set data through
        /// its interface members.
        /// </summary>
        private IDataPresentationContext Own
        {
            get { return m_Context; }
        }

        /// <summary>The item the report belongs to (its sequence or query).</summary>
        public IDataItem DataItem { get; private set; }

        /// <summary>The environment of the report.</summary>
        public IDataPresentationEnvironment ParentEnvironment
        {
            get { return m_ParentEnvironment; }
        }

        public IDataPresentationContext Context
        {
            get { return m_Context; }
        }

        public void Hello(IDataPresentationObject dataPresentationObject)
        {
            m_ParentEnvironment.Hello(dataPresentationObject);
        }

        /// <summary>
        /// Subscriptions go straight to the parent's event, so handlers attached here are stored
        /// on, and removed from, the parent.
        /// </summary>
        public event EventHandler<FrameNotification.EventArgs> Notify
        {
            add { m_ParentEnvironment.Notify += value; }
            remove { m_ParentEnvironment.Notify -= value; }
        }

        public void SendNotification(FrameNotification notification)
        {
            // Notifications, like Hello and HandleError, go to the report's environment unchanged.
            m_ParentEnvironment.SendNotification(notification);
        }

        public IEnumerable<IDataPresentationCategory> Categories
        {
            get { return m_ParentEnvironment.Categories; }
        }

        public IDataPresentationCategory ActiveCategory
        {
            get { return m_ParentEnvironment.ActiveCategory; }
            // Setting the active category here changes the report's active category.
            set { m_ParentEnvironment.ActiveCategory = value; }
        }

        public IEnumerable<IDataPresentationObject> Objects
        {
            get { return m_ParentEnvironment.Objects; }
        }

        public IDataPresentationObject ActiveObject
        {
            get { return m_ParentEnvironment.ActiveObject; }
            // Setting the active object here changes the report's active object too.
            set { m_ParentEnvironment.ActiveObject = value; }
        }

        public ILinkSourceContainer ActiveLinkSourceContainer
        {
            get { return m_ParentEnvironment.ActiveLinkSourceContainer; }
        }

        public void HandleError(IDataPresentationObject sender, Exception error, bool critical)
        {
            m_ParentEnvironment.HandleError(sender, error, critical);
        }

        public IDataPresentationViewPane MainViewPane
        {
            get { return m_ParentEnvironment.MainViewPane; }
        }

        public IDataPresentationFrameControls FrameControls
        {
            get { return m_ParentEnvironment.FrameControls; }
        }

        public IDataPresentationPropertyWindow PropertyWindow
        {
            get { return m_ParentEnvironment.PropertyWindow; }
        }

        public IDataPresentationVisualizationData VisualizationData
        {
            get { return m_ParentEnvironment.VisualizationData; }
        }

        public IDataPresentationDataItems DataItems
        {
            get { return m_ParentEnvironment.DataItems; }
        }

        public IMultiUndoRedo UndoRedo
        {
            // The repetition shares the report's undo/redo stack.
            get { return m_ParentEnvironment.UndoRedo; }
        }

        public IDataPresentationEnvironmentState State
        {
            get { return m_ParentEnvironment.State; }
        }

        public IThirdPartyExtensions ThirdParty
        {
            get { return m_ParentEnvironment.ThirdParty; }
        }
    }
}
