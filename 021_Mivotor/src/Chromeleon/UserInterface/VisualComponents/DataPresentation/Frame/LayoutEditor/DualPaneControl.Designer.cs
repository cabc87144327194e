namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    using Syncfusion.Drawing;
    using Syncfusion.Windows.Forms.Tools;
    using Syncfusion.Windows.Forms.Tools.Events;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A control holding a split container with two split panes for components of the data presentation framework.
    /// </summary>
    public partial class DualPaneControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DualPaneControl));
            m_SplitContainer = new SplitContainerAdv();
            ((System.ComponentModel.ISupportInitialize)(m_SplitContainer)).BeginInit();
            m_SplitContainer.SuspendLayout();
            this.SuspendLayout();                                         
            resources.ApplyResources(m_SplitContainer, "m_SplitContainer");
            m_SplitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
            m_SplitContainer.Name = "m_SplitContainer";
            m_SplitContainer.Panel1.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            m_SplitContainer.Panel1MinSize = 0;
            m_SplitContainer.Panel2.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            m_SplitContainer.Panel2MinSize = 0;
            m_SplitContainer.SplitterDistance = 148;
            m_SplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Style9;
            m_SplitContainer.OrientationChanged += OnOrientationChanged;
            m_SplitContainer.SplitterMoved += OnSplitterMoved;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(m_SplitContainer);
            this.Name = "DualPaneControl";
            ((System.ComponentModel.ISupportInitialize)(m_SplitContainer)).EndInit();
            m_SplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region In IPane

        /// <summary>
        /// Determines if the two panes in the split container are assigned
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool Assigned
        {
            get { return Pane1.Assigned && Pane2.Assigned; }
        } 
        #endregion

        /// <summary>
        /// Gets the top (left) child pane of the split container. It is assumed that the top pane
        /// is only ever accessed from the C# code and not from the visual designer.
        /// </summary>
        private IPane Pane1
        {
            get { return m_SplitContainer.Panel1.Controls.OfType<IPane>().Single(); }
        }

        /// <summary>
        /// Gets the child pane at the bottom (right) of the split container. It is assumed that the bottom pane
        /// is only ever accessed from the C# code and not from the visual designer.
        /// </summary>
        private IPane Pane2
        {
            get { return m_SplitContainer.Panel2.Controls.OfType<IPane>().Single(); }
        }

        #region Instance Variables
        private SplitContainerAdv m_SplitContainer;
        #endregion
    }
}
