namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    partial class SequenceConfiguration
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox m_SequenceName;
        private System.Windows.Forms.Label m_SequenceNameLabel;
        private System.Windows.Forms.TextBox m_SequenceLocation;
        private System.Windows.Forms.Label m_SequenceLocationLabel;
        private Syncfusion.Windows.Forms.Tools.SuperToolTip m_SuperToolTip;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Label m_SequenceCommentLabel;
        private System.Windows.Forms.TextBox m_SequenceComment;
        private System.Windows.Forms.CheckBox m_RunSequenceAfterCreation;
        private System.Windows.Forms.Button m_BrowseLocation;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceConfiguration));
            this.m_SequenceName = new System.Windows.Forms.TextBox();
            this.m_SequenceNameLabel = new System.Windows.Forms.Label();
            this.m_SequenceLocation = new System.Windows.Forms.TextBox();
            this.m_SequenceLocationLabel = new System.Windows.Forms.Label();
            this.m_SuperToolTip = new Syncfusion.Windows.Forms.Tools.SuperToolTip(this);
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_SequenceComment = new System.Windows.Forms.TextBox();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_RunSequenceAfterCreation = new System.Windows.Forms.CheckBox();
            this.m_SequenceCommentLabel = new System.Windows.Forms.Label();
            this.m_BrowseLocation = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_SequenceName
            // 
            resources.ApplyResources(this.m_SequenceName, "m_SequenceName");
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceName, 3);
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceName.IconAlignment"))));
            this.m_SequenceName.Name = "m_SequenceName";
            this.m_SequenceName.TextChanged += new System.EventHandler(this.OnSequenceNameTextChanged);
            this.m_SequenceName.Validating += new System.ComponentModel.CancelEventHandler(this.OnSequenceNameValidating);
            this.m_SequenceName.Validated += new System.EventHandler(this.OnSequenceNameValidated);
            // 
            // m_SequenceNameLabel
            // 
            resources.ApplyResources(this.m_SequenceNameLabel, "m_SequenceNameLabel");
            this.m_SequenceNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceNameLabel, 3);
            this.m_SequenceNameLabel.Name = "m_SequenceNameLabel";
            // 
            // m_SequenceLocation
            // 
            resources.ApplyResources(this.m_SequenceLocation, "m_SequenceLocation");
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceLocation, 2);
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceLocation, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceLocation.IconAlignment"))));
            this.m_SequenceLocation.Name = "m_SequenceLocation";
            this.m_SequenceLocation.ReadOnly = true;
            this.m_SequenceLocation.TabStop = false;
            this.m_SequenceLocation.Validating += new System.ComponentModel.CancelEventHandler(this.OnSequenceLocationValidating);
            this.m_SequenceLocation.Validated += new System.EventHandler(this.OnSequenceLocationValidated);
            // 
            // m_SequenceLocationLabel
            // 
            resources.ApplyResources(this.m_SequenceLocationLabel, "m_SequenceLocationLabel");
            this.m_SequenceLocationLabel.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceLocationLabel, 3);
            this.m_SequenceLocationLabel.Name = "m_SequenceLocationLabel";
            // 
            // m_SuperToolTip
            // 
            this.m_SuperToolTip.MetroColor = System.Drawing.Color.Empty;
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_SequenceComment
            // 
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceComment, 3);
            resources.ApplyResources(this.m_SequenceComment, "m_SequenceComment");
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceComment, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceComment.IconAlignment"))));
            this.m_SequenceComment.Name = "m_SequenceComment";
            this.m_SequenceComment.TextChanged += new System.EventHandler(this.OnSequenceCommentTextChanged);
            this.m_SequenceComment.Validating += new System.ComponentModel.CancelEventHandler(this.OnSequenceCommentValidating);
            this.m_SequenceComment.Validated += new System.EventHandler(this.OnSequenceCommentValidated);
            // 
            // formBackgroundPanel1
            // 
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.formBackgroundPanel1.Controls.Add(this.customTableLayoutPanel1);
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Normal;
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.m_RunSequenceAfterCreation, 1, 7);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceName, 1, 2);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceCommentLabel, 1, 3);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceLocation, 1, 6);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceLocationLabel, 1, 5);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceComment, 1, 4);
            this.customTableLayoutPanel1.Controls.Add(this.m_SequenceNameLabel, 1, 1);
            this.customTableLayoutPanel1.Controls.Add(this.m_BrowseLocation, 3, 6);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // m_RunSequenceAfterCreation
            // 
            resources.ApplyResources(this.m_RunSequenceAfterCreation, "m_RunSequenceAfterCreation");
            this.m_RunSequenceAfterCreation.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_RunSequenceAfterCreation, 3);
            this.m_RunSequenceAfterCreation.Name = "m_RunSequenceAfterCreation";
            this.m_RunSequenceAfterCreation.UseVisualStyleBackColor = false;
            this.m_RunSequenceAfterCreation.CheckedChanged += new System.EventHandler(this.OnRunSequenceAfterCreationCheckedChanged);
            // 
            // m_SequenceCommentLabel
            // 
            resources.ApplyResources(this.m_SequenceCommentLabel, "m_SequenceCommentLabel");
            this.m_SequenceCommentLabel.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_SequenceCommentLabel, 3);
            this.m_SequenceCommentLabel.Name = "m_SequenceCommentLabel";
            // 
            // m_BrowseLocation
            // 
            resources.ApplyResources(this.m_BrowseLocation, "m_BrowseLocation");
            this.m_BrowseLocation.BackColor = System.Drawing.Color.Transparent;
            this.m_BrowseLocation.CausesValidation = false;
            this.m_BrowseLocation.Name = "m_BrowseLocation";
            this.m_BrowseLocation.UseVisualStyleBackColor = false;
            this.m_BrowseLocation.Click += new System.EventHandler(this.OnBrowseLocationClick);
            // 
            // SequenceConfiguration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.formBackgroundPanel1);
            this.DoubleBuffered = true;
            this.Name = "SequenceConfiguration";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
