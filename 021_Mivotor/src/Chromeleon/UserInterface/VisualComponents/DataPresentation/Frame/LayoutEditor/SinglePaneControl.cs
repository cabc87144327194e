/*
 * Shows one pane of the layout editor as a bordered label with the assigned module's name and
 * icon. Clicking the label selects the pane, and holding the left button starts a drag. The
 * selection state lives only in the label's border style. Selecting one pane first walks the
 * layout editor's control tree and clears every other selectable pane. The label text drives the
 * text colour. The icon bitmap is created here and disposed when the module changes and in
 * Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    public class SinglePaneControl : BasePaneControl, ISelectablePane
    {
        #region Data

        private static readonly BorderStyle s_SelectedBorderStyle = BorderStyle.FixedSingle;
        private static readonly BorderStyle s_DefaultBorderStyle = BorderStyle.Fixed3D;
        private static readonly int s_TextImagePadding = 32;

        private System.ComponentModel.IContainer components;
        private GradientLabel m_Label;
        private Timer m_DragDropTimer;

        #endregion

        #region Properties

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selected
        {
            get
            {
                // Selection is read from the border, so anything that changes BorderAppearance
                // also changes Selected.
                return (m_Label.BorderAppearance == s_SelectedBorderStyle);
            }
            set
            {
                BorderStyle bs = (value == true ? s_SelectedBorderStyle : s_DefaultBorderStyle);

                // Setting the current state again does nothing, so clearing already-deselected
                // panes is a no-op.
                if (m_Label.BorderAppearance != bs)
                {
                    // Other panes are cleared before this pane's border changes. While
                    // DeselectPanes runs, this pane still reads as unselected, so its own false
                    // assignment does nothing. UpdateStatus also runs before the new border is
                    // set.
                    if (value == true)
                    {
                        // Select this by deselecting other panes.
                        ILayoutEditor le = ControlHelper.GetLayoutEditor(this);
                        if (le != null)
                        {
                            DeselectPanes(le.LayoutRoot.Controls);
                            le.UpdateStatus();
                        }
                        Select();
                    }
                    m_Label.BorderAppearance = bs;
                    UpdateTextColor();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ModuleInfo Module
        {
            get { return base.Module; }
            set
            {
                base.Module = value;

                // The previous bitmap was created by this control and is freed first. A null
                // module leaves the label with no image.
                DisposeModuleImage();
                if (base.Module != null)
                {
                    // Text is set first because the bitmap height depends on the measured text.
                    m_Label.Text = base.Module.Name;
                    m_Label.Image = CreateModuleImage(base.Module.Image);
                }
                else
                {
                    // UpdateTextColor compares against this exact literal to grey out unassigned
                    // panes.
                    m_Label.Text = "Unassigned";
                }
            }
        }

        #endregion

        #region Constructors

        public SinglePaneControl()
        {
            InitializeComponent();
            m_Label.Text = "Unassigned";
        }

        #endregion

        #region Static Methods

        internal static SinglePaneControl Create(string moduleId, bool selected)
        {
            // An unknown id leaves Module null, so the pane shows "Unassigned". Initializers run
            // in order, so Module is set before Selected.
            return new SinglePaneControl { Module = ModuleInfo.GetKnownModule(moduleId), Selected = selected, Dock = DockStyle.Fill };
        }

        internal static SinglePaneControl Create(MainWindow.PaneLayoutItem paneLayout)
        {
            SinglePaneControl pane = Create(paneLayout.TypeId, false);
            return pane;
        }

        #endregion

        #region Event Handlers

        private void OnLabelTextChanged(object sender, EventArgs e)
        {
            UpdateTextColor();
        }

        private void OnLabelClick(object sender, EventArgs e)
        {
            // A click that ends before the 250 ms tick stops the timer, so a short click only
            // selects the pane.
            m_DragDropTimer.Stop();
            Selected = true;
        }

        private void OnLabelMouseDown(object sender, MouseEventArgs e)
        {
            m_DragDropTimer.Stop();
            m_DragDropTimer.Start();
        }

        /// <summary>
        /// Runs once per press. A drag starts only if the left button is still down and the pointer
        /// check passes, and this pane is the payload.
        /// </summary>
        private void OnDragDropTick(object sender, EventArgs e)
        {
            m_DragDropTimer.Stop();
            if (MouseButtons == MouseButtons.Left)
            {
                if (this.Bounds.Contains(this.PointToClient(Control.MousePosition)))
                {
                    this.DoDragDrop(new DataObject(this), DragDropEffects.Move);
                }
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Recurses depth-first into every nested collection, so panes inside split containers at
        /// any depth are cleared, including this one.
        /// </summary>
        private void DeselectPanes(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control.Controls.Count > 0)
                {
                    DeselectPanes(control.Controls);
                }
                ISelectablePane sp = control as ISelectablePane;
                if (sp != null)
                {
                    sp.Selected = false;
                }
            }
        }

        private void UpdateTextColor()
        {
            if (this.Selected)
            {
                m_Label.ForeColor = m_Label.BorderColor;
            }
            else
            {
                // Unselected panes show grey text when unassigned and normal window text
                // otherwise.
                m_Label.ForeColor = (m_Label.Text == "Unassigned" ? SystemColors.InactiveCaption : SystemColors.WindowText);
            }
        }

        private void DisposeModuleImage()
        {
            if (m_Label.Image != null)
            {
                m_Label.Image.Dispose();
                m_Label.Image = null;
            }
        }

        /// <summary>
        /// The bitmap is as wide as the icon and taller by the text height plus padding, with the
        /// icon drawn at the bottom. For a 16×16 icon and 13-pixel text, the bitmap is 16×61 and
        /// the icon starts at y 45.
        /// </summary>
        private Image CreateModuleImage(Image image)
        {
            var textSize = TextRenderer.MeasureText(m_Label.Text, m_Label.Font);

            var result = new Bitmap(image.Width, image.Height + textSize.Height + s_TextImagePadding);
            var graphics = Graphics.FromImage(result);
            try
            {
                graphics.DrawImageUnscaled(image, 0, result.Height - image.Height);
            }
            finally
            {
                if (graphics != null)
                    graphics.Dispose();
            }

            return result;
        }

        #endregion

        #region Dispose and InitializeComponent

        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                DisposeModuleImage();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is created inside components, so Dispose frees it along with components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SinglePaneControl));
            this.m_Label = new Syncfusion.Windows.Forms.Tools.GradientLabel();
            this.m_DragDropTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // m_Label
            // 
            this.m_Label.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, Color.FromArgb(237,240,247), Color.LightCyan);
            this.m_Label.BorderColor = Color.FromArgb(238, 147, 17);
            this.m_Label.BorderSides = ((System.Windows.Forms.Border3DSide)((System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Top | System.Windows.Forms.Border3DSide.Right | System.Windows.Forms.Border3DSide.Bottom)));
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_Label.Name = "m_Label";
            this.m_Label.TextChanged += new System.EventHandler(this.OnLabelTextChanged);
            this.m_Label.Click += new System.EventHandler(this.OnLabelClick);
            this.m_Label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
            // 
            // m_DragDropTimer
            // 
            this.m_DragDropTimer.Interval = 250;
            this.m_DragDropTimer.Tick += new System.EventHandler(this.OnDragDropTick);
            // 
            // SinglePaneControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Label);
            this.Name = "SinglePaneControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
