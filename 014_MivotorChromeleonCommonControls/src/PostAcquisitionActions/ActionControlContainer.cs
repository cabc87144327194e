/*
 * Vertical list editor for a sequence of post-processing actions. AddAction builds a panel for
 * each action according to its type and places a numbered header label to its left.
 * m_ActionControls holds the order, and ActionControlHeaders maps each panel to its label.
 * Clicking a panel, one of its children or its label selects it. Selection, reordering, removal,
 * collapse/expand and height changes all end in RedrawControl, which places every row by hand from
 * the list order and the scroll offset.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public partial class ActionControlContainer : UserControl
    {
        /// <summary>
        /// Background given back to panels and headers that are not selected.
        /// </summary>
        private readonly Color origBackColor;
        private readonly List<ActionControl> m_ActionControls = new List<ActionControl>();
        /// <summary>
        /// Every panel in m_ActionControls has exactly one header here; entries are added and
        /// removed together with the list.
        /// </summary>
        private readonly Dictionary<ActionControl, Label> ActionControlHeaders = new Dictionary<ActionControl, Label>();

        /// <summary>
        /// Width of the number column; panels start two pixels left of its right edge, so the
        /// header and panel borders overlap.
        /// </summary>
        private const int HeaderWidth = 24;

        public List<ActionControl> ActionControls
        {
            get { return m_ActionControls; }
        }

        public Int32 Count
        {
            get { return ActionControls.Count; }
        }

        private event EventHandler m_onSelectedActionControlChanged;

        public event EventHandler OnSelectedActionControlChanged
        {
            add { m_onSelectedActionControlChanged += value; }
            remove { m_onSelectedActionControlChanged -= value; }
        }


        private ActionControl m_SelectedActionControl;

        public ActionControl SelectedActionControl
        {
            get { return m_SelectedActionControl; }
            set
            {
                // Assigning the same panel again neither raises the event nor redraws.
                if (m_SelectedActionControl == value)
                    return;

                m_SelectedActionControl = value;
                if (m_onSelectedActionControlChanged != null)
                    m_onSelectedActionControlChanged(this, new EventArgs());

                RedrawControl();
            }
        }

        public ActionControlContainer()
        {
            InitializeComponent();
        }

        public ActionControl AddAction(IRCAction action)
        {
            ActionControl control = null;
            // An action type with no case leaves control null; AddActionControl then adds nothing
            // and null is returned.
            switch (action.ActionType)
            {
                case IRCActionType.Abort:
                control = new AbortActionControl(action);
                break;
                case IRCActionType.ACombi:
                control = new ArithmeticCombinationActionControl(action);
                break;
                case IRCActionType.AutoDilution:
                control = new AutoDilutionActionControl(action);
                break;
                case IRCActionType.Copy:
                control = new CopyChannelControl(action);
                break;
                case IRCActionType.Derivative:
                control = new DerivativeActionControl(action);
                break;
                case IRCActionType.Extraction3D:
                control = new ExtractFrom3DControl(action);
                break;
                case IRCActionType.ExtractMSChannel:
                control = new ExtractMSChannelControl(action);
                break;
                case IRCActionType.ExtractOptInt:
                control = new ExtractOptIntControl(action);
                break;
                case IRCActionType.InsertInjection:
                control = new InsertInjectionActionControl(action);
                break;
                case IRCActionType.Pause:
                control = new PauseActionControl(action);
                break;
                case IRCActionType.Power:
                control = new PowerLawControl(action);
                break;
                case IRCActionType.ReInject:
                control = new ReInjectActionControl(action);
                break;
                case IRCActionType.Smooth:
                control = new SmoothActionControl(action);
                break;
            }
            AddActionControl(control);
            return control;
        }

        public void AddActionControl(ActionControl control)
        {
            if (control == null)
                return;

            // The panel goes into both Controls and the ordered list; the list, not Controls,
            // decides the row order.
            Controls.Add(control);
            ActionControls.Add(control);

            // Enter also selects, so tabbing into a field of a panel selects it. Because
            // ActionControl.Click reaches its child controls, clicking any child selects as well.
            control.Click += OnControlClick;
            control.Enter += OnControlClick;

            control.CollapsedExpanded += OnControlCollapsedExpanded;
            control.HeightChanged += OnControlHeightChanged;

            control.BorderStyle = BorderStyle.FixedSingle;

            // The label's text, position and size are set later by RedrawControl.
            var label = new Label
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0))),
                TextAlign = ContentAlignment.MiddleCenter
            };
            ActionControlHeaders.Add(control, label);
            Controls.Add(label);

            label.Click += OnLabelClick;

            RedrawControl();
        }

        public void RemoveSelectedActionControl()
        {
            if (SelectedActionControl == null)
                return;

            RemoveActionControl(SelectedActionControl);
            // Runs after removal; the old value was not null, so the setter raises the
            // selection-changed event.
            SelectedActionControl = null;
            RedrawControl();
        }

        public void RemoveActionControl(ActionControl control)
        {
            if (control == null)
                return;

            control.Click -= OnControlClick;
            control.Enter -= OnControlClick;

            // The control must have been added through AddActionControl, because the header lookup
            // throws KeyNotFoundException otherwise.
            ActionControlHeaders[control].Click -= OnLabelClick;
            Controls.Remove(ActionControlHeaders[control]);

            ActionControlHeaders.Remove(control);
            ActionControls.Remove(control);
            Controls.Remove(control);

            control.CollapsedExpanded -= OnControlCollapsedExpanded;
            control.HeightChanged -= OnControlHeightChanged;

            // The container owns added panels: removing one disposes it, so it cannot be shown
            // again.
            control.Dispose();
        }

        public void Clear()
        {
            // Goes backwards because RemoveActionControl shrinks the list being indexed.
            for (var i = ActionControls.Count - 1; i >= 0; i--)
                RemoveActionControl(ActionControls[i]);

            SelectedActionControl = null;
            RedrawControl();
        }

        public bool CanMoveSelectedActionControlUp()
        {
            return SelectedActionControl != null && ActionControls.IndexOf(SelectedActionControl) > 0;
        }

        public void MoveSelectedActionControlUp()
        {
            if (SelectedActionControl == null)
                return;

            var idx = ActionControls.IndexOf(SelectedActionControl);

            if (idx <= 0)
                return;

            // Remove-and-insert swaps neighbours: the selected panel at index 2 (header 3) moves
            // to index 1 (header 2), and the panel it passed drops to index 2.
            ActionControls.RemoveAt(idx);
            ActionControls.Insert(idx - 1, SelectedActionControl);
            RedrawControl();
            // Raised even though the same panel stays selected, because its position has changed.
            if (m_onSelectedActionControlChanged != null)
                m_onSelectedActionControlChanged(this, new EventArgs());
        }

        public bool CanMoveSelectedActionControlDown()
        {
            return SelectedActionControl != null && ActionControls.IndexOf(SelectedActionControl) < ActionControls.Count - 1;
        }

        public void MoveSelectedActionControlDown()
        {
            if (SelectedActionControl == null)
                return;

            var idx = ActionControls.IndexOf(SelectedActionControl);

            if (idx >= ActionControls.Count - 1)
                return;

            ActionControls.RemoveAt(idx);
            ActionControls.Insert(idx + 1, SelectedActionControl);
            RedrawControl();
            if (m_onSelectedActionControlChanged != null)
                m_onSelectedActionControlChanged(this, new EventArgs());
        }

        public void UpdateCollapseRows()
        {
            // Panels collapse only when their combined heights exceed the container's height. When
            // that happens, every panel collapses.
            var totalHeight = ActionControls.Sum(control => control.Height);
            if (totalHeight > Height )
            {
                foreach (var control in ActionControls)
                {
                    // Unsubscribing during the collapse avoids one redraw per panel; a single
                    // RedrawControl follows the loop.
                    control.CollapsedExpanded -= OnControlCollapsedExpanded;
                    control.CollapseControl();
                    control.CollapsedExpanded += OnControlCollapsedExpanded;
                }
            }
            RedrawControl();
        }

        private void OnControlClick(object sender, EventArgs e)
        {
            // The handler is also subscribed on nested children through the Click fan-out, so
            // sender may be a deep child; walking up the parents finds the owning panel.
            for (var control = sender as Control; control != null; control = control.Parent)
                if (control is ActionControl)
                {
                    SelectedActionControl = control as ActionControl;
                    return;
                }
        }

        private void OnLabelClick(object sender, EventArgs e)
        {
            if (!(sender is Label))
                return;

            // Finds the panel whose header is the clicked label; only the first match is used.
            foreach (var control in ActionControls.Where(control => ActionControlHeaders[control] == (sender as Label)))
            {
                SelectedActionControl = control;
                break; 
            }

        }

        private void OnControlCollapsedExpanded(object sender, EventArgs e)
        {
            RedrawControl();
        }

        private void OnControlHeightChanged(object sender, EventArgs e)
        {
            RedrawControl();
        }

        public void RedrawControl()
        {
            SuspendLayout();

            // Starting at -1 and stepping by height minus 1 makes neighbouring borders overlap by
            // one pixel. Panels 50 and 40 high are placed at -1 and 48, and a third would go at
            // 87.
            var top = -1;

            var idx = 1;

            // Matches the final value of top, e.g. -1 + 49 + 39 = 87 for those two panels. If that
            // exceeds the container height, each panel is narrowed by the scroll bar width.
            var totalDesiredHeight = -1 + ActionControls.Sum(control => control.Height - 1);

            var scroolBarVisible = totalDesiredHeight > Height;

            lblNoItems.Visible = ActionControls.Count == 0;

            foreach (var control in ActionControls)
            {
                var header = ActionControlHeaders[control];
                // Subtracting the scroll offset places rows relative to the scrolled content
                // rather than the visible top.
                header.Location = new Point(-1, top - VerticalScroll.Value);
                header.Size = new Size(HeaderWidth, control.Height);
                header.Text = idx.ToString(System.Globalization.CultureInfo.InvariantCulture);
                control.Location = new Point(HeaderWidth - 2, top - VerticalScroll.Value);
                control.Width = (Width - HeaderWidth);
                top += control.Height - 1;//I need to move the bot of the control on top of the top of the next control, so therefore I subtract the 1

                if (scroolBarVisible)
                    control.Width -= SystemInformation.VerticalScrollBarWidth;

                // The selected panel and its header get a light-blue background; every other row
                // gets origBackColor.
                header.BackColor = control == SelectedActionControl ? (control.BackColor = Color.FromArgb(234, 242, 251)) : (control.BackColor = origBackColor);

                idx++;
            }

            ResumeLayout();
        }

        private void DoFormSizingEnd(object sender, EventArgs e)
        {
            RedrawControl();
        }

        private void ActionControlContainer_Load(object sender, EventArgs e)
        {
            // Redraws once when the user finishes resizing the parent form, not on every step of
            // the resize.
            if (ParentForm != null) ParentForm.ResizeEnd += DoFormSizingEnd;
        }

        private void ActionControlContainer_VisibleChanged(object sender, EventArgs e)
        {
            RedrawControl();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionControlContainer));
            this.lblNoItems = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblNoItems
            // 
            resources.ApplyResources(this.lblNoItems, "lblNoItems");
            this.lblNoItems.Name = "lblNoItems";
            // 
            // ActionControlContainer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblNoItems);
            this.Name = "ActionControlContainer";
            this.Load += new System.EventHandler(this.ActionControlContainer_Load);
            this.VisibleChanged += new System.EventHandler(this.ActionControlContainer_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblNoItems;
    }
}
