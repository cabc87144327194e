namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    partial class AssociatedFilesControl
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssociatedFilesControl));
            this.m_TableLayoutAttachments = new System.Windows.Forms.TableLayoutPanel();
            this.m_PanelFirstAttachment = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_LabelFirstAttachment = new System.Windows.Forms.Label();
            this.m_PictureBoxFirstAttachment = new System.Windows.Forms.PictureBox();
            this.m_PanelSecondAttachment = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_LabelSecondAttachment = new System.Windows.Forms.Label();
            this.m_PictureBoxSecondAttachment = new System.Windows.Forms.PictureBox();
            this.m_PanelThirdAttachment = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_LabelThirdAttachment = new System.Windows.Forms.Label();
            this.m_PictureBoxThirdAttachment = new System.Windows.Forms.PictureBox();
            this.m_PanelFourthAttachment = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_LabelFourthAttachment = new System.Windows.Forms.Label();
            this.m_PictureBoxFourthAttachment = new System.Windows.Forms.PictureBox();
            this.m_ScrollBarVertical = new System.Windows.Forms.VScrollBar();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_TableLayoutAttachments.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelFirstAttachment)).BeginInit();
            this.m_PanelFirstAttachment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFirstAttachment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelSecondAttachment)).BeginInit();
            this.m_PanelSecondAttachment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSecondAttachment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelThirdAttachment)).BeginInit();
            this.m_PanelThirdAttachment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxThirdAttachment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelFourthAttachment)).BeginInit();
            this.m_PanelFourthAttachment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFourthAttachment)).BeginInit();
            this.SuspendLayout();
            // 
            // m_TableLayoutAttachments
            // 
            resources.ApplyResources(this.m_TableLayoutAttachments, "m_TableLayoutAttachments");
            this.m_TableLayoutAttachments.Controls.Add(this.m_PanelFirstAttachment, 0, 0);
            this.m_TableLayoutAttachments.Controls.Add(this.m_PanelSecondAttachment, 1, 0);
            this.m_TableLayoutAttachments.Controls.Add(this.m_PanelThirdAttachment, 0, 1);
            this.m_TableLayoutAttachments.Controls.Add(this.m_PanelFourthAttachment, 1, 1);
            this.m_TableLayoutAttachments.Name = "m_TableLayoutAttachments";
            // 
            // m_PanelFirstAttachment
            // 
            this.m_PanelFirstAttachment.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelFirstAttachment.BorderColor = System.Drawing.Color.Silver;
            this.m_PanelFirstAttachment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelFirstAttachment.Controls.Add(this.m_LabelFirstAttachment);
            this.m_PanelFirstAttachment.Controls.Add(this.m_PictureBoxFirstAttachment);
            resources.ApplyResources(this.m_PanelFirstAttachment, "m_PanelFirstAttachment");
            this.m_PanelFirstAttachment.Name = "m_PanelFirstAttachment";
            // 
            // m_LabelFirstAttachment
            // 
            this.m_LabelFirstAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_LabelFirstAttachment, "m_LabelFirstAttachment");
            this.m_LabelFirstAttachment.Name = "m_LabelFirstAttachment";
            this.m_LabelFirstAttachment.UseMnemonic = false;
            this.m_LabelFirstAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_LabelFirstAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PictureBoxFirstAttachment
            // 
            this.m_PictureBoxFirstAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_PictureBoxFirstAttachment, "m_PictureBoxFirstAttachment");
            this.m_PictureBoxFirstAttachment.Name = "m_PictureBoxFirstAttachment";
            this.m_PictureBoxFirstAttachment.TabStop = false;
            this.m_PictureBoxFirstAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_PictureBoxFirstAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PanelSecondAttachment
            // 
            this.m_PanelSecondAttachment.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelSecondAttachment.BorderColor = System.Drawing.Color.Silver;
            this.m_PanelSecondAttachment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelSecondAttachment.Controls.Add(this.m_LabelSecondAttachment);
            this.m_PanelSecondAttachment.Controls.Add(this.m_PictureBoxSecondAttachment);
            resources.ApplyResources(this.m_PanelSecondAttachment, "m_PanelSecondAttachment");
            this.m_PanelSecondAttachment.Name = "m_PanelSecondAttachment";
            // 
            // m_LabelSecondAttachment
            // 
            this.m_LabelSecondAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_LabelSecondAttachment, "m_LabelSecondAttachment");
            this.m_LabelSecondAttachment.Name = "m_LabelSecondAttachment";
            this.m_LabelSecondAttachment.UseMnemonic = false;
            this.m_LabelSecondAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_LabelSecondAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PictureBoxSecondAttachment
            // 
            this.m_PictureBoxSecondAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_PictureBoxSecondAttachment, "m_PictureBoxSecondAttachment");
            this.m_PictureBoxSecondAttachment.Name = "m_PictureBoxSecondAttachment";
            this.m_PictureBoxSecondAttachment.TabStop = false;
            this.m_PictureBoxSecondAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_PictureBoxSecondAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PanelThirdAttachment
            // 
            this.m_PanelThirdAttachment.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelThirdAttachment.BorderColor = System.Drawing.Color.Silver;
            this.m_PanelThirdAttachment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelThirdAttachment.Controls.Add(this.m_LabelThirdAttachment);
            this.m_PanelThirdAttachment.Controls.Add(this.m_PictureBoxThirdAttachment);
            resources.ApplyResources(this.m_PanelThirdAttachment, "m_PanelThirdAttachment");
            this.m_PanelThirdAttachment.Name = "m_PanelThirdAttachment";
            // 
            // m_LabelThirdAttachment
            // 
            this.m_LabelThirdAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_LabelThirdAttachment, "m_LabelThirdAttachment");
            this.m_LabelThirdAttachment.Name = "m_LabelThirdAttachment";
            this.m_LabelThirdAttachment.UseMnemonic = false;
            this.m_LabelThirdAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_LabelThirdAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PictureBoxThirdAttachment
            // 
            this.m_PictureBoxThirdAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_PictureBoxThirdAttachment, "m_PictureBoxThirdAttachment");
            this.m_PictureBoxThirdAttachment.Name = "m_PictureBoxThirdAttachment";
            this.m_PictureBoxThirdAttachment.TabStop = false;
            this.m_PictureBoxThirdAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_PictureBoxThirdAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PanelFourthAttachment
            // 
            this.m_PanelFourthAttachment.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelFourthAttachment.BorderColor = System.Drawing.Color.Silver;
            this.m_PanelFourthAttachment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelFourthAttachment.Controls.Add(this.m_LabelFourthAttachment);
            this.m_PanelFourthAttachment.Controls.Add(this.m_PictureBoxFourthAttachment);
            resources.ApplyResources(this.m_PanelFourthAttachment, "m_PanelFourthAttachment");
            this.m_PanelFourthAttachment.Name = "m_PanelFourthAttachment";
            // 
            // m_LabelFourthAttachment
            // 
            this.m_LabelFourthAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_LabelFourthAttachment, "m_LabelFourthAttachment");
            this.m_LabelFourthAttachment.Name = "m_LabelFourthAttachment";
            this.m_LabelFourthAttachment.UseMnemonic = false;
            this.m_LabelFourthAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_LabelFourthAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_PictureBoxFourthAttachment
            // 
            this.m_PictureBoxFourthAttachment.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_PictureBoxFourthAttachment, "m_PictureBoxFourthAttachment");
            this.m_PictureBoxFourthAttachment.Name = "m_PictureBoxFourthAttachment";
            this.m_PictureBoxFourthAttachment.TabStop = false;
            this.m_PictureBoxFourthAttachment.DoubleClick += new System.EventHandler(this.OnAttachmentDoubleClick);
            this.m_PictureBoxFourthAttachment.Click += new System.EventHandler(this.OnAttachmentClick);
            // 
            // m_ScrollBarVertical
            // 
            resources.ApplyResources(this.m_ScrollBarVertical, "m_ScrollBarVertical");
            this.m_ScrollBarVertical.Name = "m_ScrollBarVertical";
            this.m_ScrollBarVertical.ValueChanged += new System.EventHandler(this.OnScrollBarVerticalValueChanged);
            // 
            // AssociatedFilesControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_ScrollBarVertical);
            this.Controls.Add(this.m_TableLayoutAttachments);
            this.DoubleBuffered = true;
            this.Name = "AssociatedFilesControl";
            resources.ApplyResources(this, "$this");
            this.m_TableLayoutAttachments.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelFirstAttachment)).EndInit();
            this.m_PanelFirstAttachment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFirstAttachment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelSecondAttachment)).EndInit();
            this.m_PanelSecondAttachment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSecondAttachment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelThirdAttachment)).EndInit();
            this.m_PanelThirdAttachment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxThirdAttachment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelFourthAttachment)).EndInit();
            this.m_PanelFourthAttachment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFourthAttachment)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel m_TableLayoutAttachments;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelSecondAttachment;
        private System.Windows.Forms.Label m_LabelSecondAttachment;
        private System.Windows.Forms.PictureBox m_PictureBoxSecondAttachment;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelFirstAttachment;
        private System.Windows.Forms.Label m_LabelFirstAttachment;
        private System.Windows.Forms.PictureBox m_PictureBoxFirstAttachment;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelFourthAttachment;
        private System.Windows.Forms.Label m_LabelFourthAttachment;
        private System.Windows.Forms.PictureBox m_PictureBoxFourthAttachment;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelThirdAttachment;
        private System.Windows.Forms.Label m_LabelThirdAttachment;
        private System.Windows.Forms.PictureBox m_PictureBoxThirdAttachment;
        private System.Windows.Forms.VScrollBar m_ScrollBarVertical;
        private System.Windows.Forms.ToolTip m_ToolTip;
    }
}
