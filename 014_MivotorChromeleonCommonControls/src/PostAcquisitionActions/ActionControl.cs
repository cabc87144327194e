/*
 * Base panel for one post-processing action, showing the action's name and a button that shrinks
 * the panel to a 20-pixel strip and restores it. The protected constructor keeps a clone of the
 * given action. BaseAction lets the subclass write its edits into that clone through UpdateAction
 * before handing it out. Click subscriptions are spread to every child control, so clicking
 * anywhere inside counts as clicking the panel. Collapsing and expanding raise CollapsedExpanded
 * for the hosting container.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public class ActionControl : UserControl
    {
        private const Int32 CollapsedHeight = 20;

        /// <summary>
        /// Adding a handler attaches it to this control and, recursively, to every descendant
        /// present at that moment; removing walks the same tree to detach each copy.
        /// </summary>
        public new event EventHandler Click
        {
            add
            {
                base.Click += value;

                foreach (Control c in Controls)
                    NestedAddClick(c, value);
            }

            remove
            {
                base.Click -= value;

                foreach (Control c in Controls)
                    NestedRemoveClick(c, value);
            }
        }

        private void NestedAddClick(Control parentControl, EventHandler handler)
        {
            parentControl.Click += handler;
            foreach (Control c in parentControl.Controls)
            {
                NestedAddClick(c, handler);
            }
        }

        private void NestedRemoveClick(Control parentControl, EventHandler handler)
        {
            parentControl.Click -= handler;
            foreach (Control c in parentControl.Controls)
            {
                NestedRemoveClick(c, handler);
            }
        }

        private event EventHandler m_collapsedExpandedEvent;

        public event EventHandler CollapsedExpanded
        {
            add { m_collapsedExpandedEvent += value; }
            remove { m_collapsedExpandedEvent -= value; }
        }

        private event EventHandler m_HeightChangedEvent;

        public event EventHandler HeightChanged
        {
            add { m_HeightChangedEvent += value; }
            remove { m_HeightChangedEvent -= value; }
        }

        public virtual IInjection Injection { get; set; }

        /// <summary>
        /// UpdateAction runs first so a subclass can copy its current UI values into m_Action
        /// before the caller gets it.
        /// </summary>
        public IRCAction BaseAction
        {
            get
            {
                UpdateAction();

                return m_Action;
            }
        }

        protected virtual void UpdateAction()
        {
        }

        private Int32 m_FullHeight;
        private Boolean m_IsExpanded = true;
        protected IRCAction m_Action;
        protected Boolean m_IsManualStep;

        public ActionControl()
        {
        }

        protected ActionControl(IRCAction baseAction, Boolean isManualStep)
        {
            // Works on a clone, so edits in this panel change only its own copy until the caller
            // reads BaseAction.
            m_Action = (IRCAction)baseAction.Clone();
            m_IsManualStep = isManualStep;
            InitializeComponent();
            // Manual steps get no collapse button, and CollapseExpand also ignores double-clicks
            // for them, so they stay at full height.
            m_btnCollapseExpand.Visible = !m_IsManualStep;
            this.lblActionName.Text = baseAction.Name;
        }

        public void CollapseControl()
        {
            // Saves the expanded height for ExpandControl; for example, a 120-pixel panel shrinks
            // to 20 and later returns to 120.
            m_FullHeight = Height;
            Height = CollapsedHeight;
            m_btnCollapseExpand.Image = Properties.Resources.Group_Open_16x16;
            m_IsExpanded = false;

            if (m_collapsedExpandedEvent != null)
                m_collapsedExpandedEvent(this, new EventArgs());
        }

        public void ExpandControl()
        {
            // Zero means the panel was never collapsed, so there is no saved height and nothing
            // changes.
            if (m_FullHeight == 0)
                return;

            Height = m_FullHeight;
            m_btnCollapseExpand.Image = Properties.Resources.Group_Close_16x16;
            m_IsExpanded = true;

            if (m_collapsedExpandedEvent != null)
                m_collapsedExpandedEvent(this, new EventArgs());
        }

        /// <summary>
        /// Shared by the button click and by double-clicks on the label and on the panel itself;
        /// m_IsExpanded decides which way to toggle.
        /// </summary>
        private void CollapseExpand(object sender, EventArgs e)
        {
            if (m_IsManualStep)
                return;

            if (m_IsExpanded)
                CollapseControl();
            else
                ExpandControl();
        }

        /// <summary>
        /// Raises HeightChanged; ActionControlContainer redraws its rows when it receives it.
        /// </summary>
        protected virtual void OnHeightChanged(EventArgs e)
        {
            if (m_HeightChangedEvent != null)
                m_HeightChangedEvent(this, e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionControl));
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_btnCollapseExpand = new Syncfusion.Windows.Forms.ButtonAdv();
            this.lblActionName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_btnCollapseExpand
            // 
            resources.ApplyResources(this.m_btnCollapseExpand, "m_btnCollapseExpand");
            this.m_btnCollapseExpand.Image = Properties.Resources.Group_Close_16x16;
            this.m_btnCollapseExpand.Name = "m_btnCollapseExpand";
            this.m_btnCollapseExpand.Click += new System.EventHandler(this.CollapseExpand);
            // 
            // lblActionName
            // 
            resources.ApplyResources(this.lblActionName, "lblActionName");
            this.lblActionName.Name = "lblActionName";
            this.lblActionName.DoubleClick += new System.EventHandler(this.CollapseExpand);
            // 
            // ActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblActionName);
            this.Controls.Add(this.m_btnCollapseExpand);
            this.Name = "ActionControl";
            this.DoubleClick += new System.EventHandler(this.CollapseExpand);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        protected System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.ComponentModel.IContainer components;
        private ButtonAdv m_btnCollapseExpand;
        private System.Windows.Forms.Label lblActionName;
    }
}
