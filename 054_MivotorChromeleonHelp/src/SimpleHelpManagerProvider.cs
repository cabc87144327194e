/*
 * Adds an AssociatedHelpTopic property to controls and, at run time, opens that topic when a
 * control raises HelpRequested, for example on F1. The setter stores the topic for each control in
 * m_Extendees, attaches the handler once when a real topic is assigned, and detaches it for None.
 * The handler reads the stored topic back and hands it to the provider's HelpManager, logging any
 * failure.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;
using log4net;
using System;

namespace Mivotor.Chromeleon.Help
{
    /// <summary>
    /// The property named here is backed by the GetAssociatedHelpTopic and SetAssociatedHelpTopic
    /// pair below.
    /// </summary>
    [ProvideProperty("AssociatedHelpTopic", typeof(Control))]
    [ToolboxBitmap(typeof(SimpleHelpManagerProvider), "ToolboxIcons.HelpProvider_16x16.png")]
    public class SimpleHelpManagerProvider : Component, IExtenderProvider
    {

        #region Constants
        public const string NoHelpTopicAssigned = "- None -";

        #endregion
        #region Private Fields and Constructors
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(SimpleHelpManagerProvider));
        private System.ComponentModel.IContainer components;

        private HelpManager m_HelpManger = new HelpManager();
        // maps controls to help requests
        private Dictionary<Control, HelpManagerInfo> m_Extendees = new Dictionary<Control, HelpManagerInfo>();

        public SimpleHelpManagerProvider()
        {
            InitializeComponent();
        }

        public SimpleHelpManagerProvider(System.ComponentModel.IContainer container)
        {
            // Adding this component to the container lets the container dispose it together with
            // its owner.
            container.Add(this);
            InitializeComponent();
        }
        #endregion

        #region IExtenderProvider implementation

        /// <summary>
        /// Any control can be extended except the provider itself.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            // Extender only applies to classes derived from System.Windows.Forms.Control.
            if ((extendee is Control) && !(extendee is SimpleHelpManagerProvider))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Extender Properties

        /// <summary>
        /// Makes the property grid show HelpTopicEditor's filtered drop-down for this value.
        /// </summary>
        [Editor(typeof(HelpTopicEditor), typeof(UITypeEditor))]
        [Category("Chromeleon Help System")]
        public HelpTopicId GetAssociatedHelpTopic(Control c)
        {
            // A control that was never assigned a topic reports None, the same as one explicitly
            // set to None.
            if (m_Extendees.ContainsKey(c))
                return m_Extendees[c].TopicId;
            else
                return HelpTopicId.None;
        }

        public void SetAssociatedHelpTopic(Control c, HelpTopicId id)
        {
            if (m_Extendees.ContainsKey(c))
            {
                m_Extendees[c].TopicId = id;
                // changing to None
                if (id == HelpTopicId.None)
                {
                    // Removing a handler that is not attached has no effect, so repeated None
                    // assignments are harmless.
                    c.HelpRequested -= OnControlHelpRequested;
                    m_Extendees[c].HelpRequestHook = false;
                }
                // has HelpRequested hook be "switched on"
                else if (!m_Extendees[c].HelpRequestHook)
                {
                    // HelpRequestHook guards against adding the handler twice. Setting topic A and
                    // then topic B leaves one handler, and that handler reads the latest topic
                    // when help is requested.
                    c.HelpRequested += OnControlHelpRequested;
                    m_Extendees[c].HelpRequestHook = true;
                }
            }
            else
            {
                bool hookInstalled = false;
                if (id != HelpTopicId.None)
                {
                    c.HelpRequested += OnControlHelpRequested;
                    hookInstalled = true;
                }
                // A first assignment of None still creates an entry, but without a handler.
                m_Extendees.Add(c, new HelpManagerInfo(id, hookInstalled));
            }
        }

        #endregion
        #region Event Handler Implementation

        private void OnControlHelpRequested(Object sender, HelpEventArgs hlpevent)
        {
            Control ctrl = sender as Control;
            if (ctrl != null && m_Extendees.ContainsKey(ctrl))
            {
                try {
                    // Rechecked here because an entry may hold None even though a handler was
                    // attached to the control earlier.
                    if (m_Extendees[ctrl].TopicId != HelpTopicId.None) {
                        m_HelpManger.DisplayTopicId(ctrl, m_Extendees[ctrl].TopicId);
                    }
                }
                catch (System.Exception exc)
                {
                    // Exceptions from the help call are logged here instead of propagating out of
                    // the control's event.
                    m_Logger.Error(exc.Message, exc);
                }
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Hidden from the property grid and from designer serialization; it exposes the same
        /// HelpManager used for help requests, for example for contents or index calls.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HelpManager Manager
        {
            get { return m_HelpManger; }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required for designer support
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
