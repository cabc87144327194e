namespace Mivotor.BackupRestore.UI
{
    partial class RestoreOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreOptionsForm));
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblDateCreated = new System.Windows.Forms.Label();
            this.lblContent_ttl = new System.Windows.Forms.Label();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonUnselectAll = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.txtComment = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblTotalSize = new System.Windows.Forms.Label();
            this.buttonStart = new System.Windows.Forms.Button();
            this.lblTotalSize_ttl = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.grDestination = new System.Windows.Forms.GroupBox();
            this.txtOrignalLocation = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxLocation = new System.Windows.Forms.TextBox();
            this.rbOther = new System.Windows.Forms.RadioButton();
            this.rbOriginalLocation = new System.Windows.Forms.RadioButton();
            this.treeListViewRestoreItems = new RestoreTreeControl();
            this.lblDateCreatedValue = new System.Windows.Forms.Label();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.lblCreatedIn = new System.Windows.Forms.Label();
            this.lblArchiveVersion = new System.Windows.Forms.Label();
            this.lblCreatedInValue = new System.Windows.Forms.Label();
            this.lblArchiveVersionValue = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.grDestination.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // lblDateCreated
            // 
            resources.ApplyResources(this.lblDateCreated, "lblDateCreated");
            this.lblDateCreated.Name = "lblDateCreated";
            // 
            // lblContent_ttl
            // 
            resources.ApplyResources(this.lblContent_ttl, "lblContent_ttl");
            this.lblContent_ttl.Name = "lblContent_ttl";
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.OnButtonSelectAllClick);
            // 
            // buttonUnselectAll
            // 
            resources.ApplyResources(this.buttonUnselectAll, "buttonUnselectAll");
            this.buttonUnselectAll.Name = "buttonUnselectAll";
            this.buttonUnselectAll.UseVisualStyleBackColor = true;
            this.buttonUnselectAll.Click += new System.EventHandler(this.OnButtonUnselectAllClick);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.txtComment, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblContent_ttl, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.treeListViewRestoreItems, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblDateCreated, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDescription, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblDateCreatedValue, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblCreatedInValue, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblCreatedIn, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblArchiveVersion, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblArchiveVersionValue, 3, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // txtComment
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.txtComment, 4);
            resources.ApplyResources(this.txtComment, "txtComment");
            this.txtComment.Name = "txtComment";
            this.txtComment.ReadOnly = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonUnselectAll);
            this.panel1.Controls.Add(this.buttonSelectAll);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel3, 4);
            this.panel3.Controls.Add(this.lblTotalSize);
            this.panel3.Controls.Add(this.buttonStart);
            this.panel3.Controls.Add(this.lblTotalSize_ttl);
            this.panel3.Controls.Add(this.buttonCancel);
            this.panel3.Controls.Add(this.grDestination);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // lblTotalSize
            // 
            resources.ApplyResources(this.lblTotalSize, "lblTotalSize");
            this.lblTotalSize.Name = "lblTotalSize";
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.OnButtonStartClick);
            // 
            // lblTotalSize_ttl
            // 
            resources.ApplyResources(this.lblTotalSize_ttl, "lblTotalSize_ttl");
            this.lblTotalSize_ttl.Name = "lblTotalSize_ttl";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
            // 
            // grDestination
            // 
            resources.ApplyResources(this.grDestination, "grDestination");
            this.grDestination.Controls.Add(this.txtOrignalLocation);
            this.grDestination.Controls.Add(this.buttonBrowse);
            this.grDestination.Controls.Add(this.textBoxLocation);
            this.grDestination.Controls.Add(this.rbOther);
            this.grDestination.Controls.Add(this.rbOriginalLocation);
            this.grDestination.Name = "grDestination";
            this.grDestination.TabStop = false;
            // 
            // txtOrignalLocation
            // 
            resources.ApplyResources(this.txtOrignalLocation, "txtOrignalLocation");
            this.txtOrignalLocation.Name = "txtOrignalLocation";
            this.txtOrignalLocation.ReadOnly = true;
            this.txtOrignalLocation.TabStop = false;
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.OnButtonBrowseClick);
            // 
            // textBoxLocation
            // 
            resources.ApplyResources(this.textBoxLocation, "textBoxLocation");
            this.textBoxLocation.Name = "textBoxLocation";
            this.textBoxLocation.ReadOnly = true;
            this.textBoxLocation.TabStop = false;
            // 
            // rbOther
            // 
            resources.ApplyResources(this.rbOther, "rbOther");
            this.rbOther.Checked = true;
            this.rbOther.Name = "rbOther";
            this.rbOther.TabStop = true;
            this.rbOther.UseVisualStyleBackColor = true;
            this.rbOther.CheckedChanged += new System.EventHandler(this.OnRbOtherCheckedChanged);
            // 
            // rbOriginalLocation
            // 
            resources.ApplyResources(this.rbOriginalLocation, "rbOriginalLocation");
            this.rbOriginalLocation.Name = "rbOriginalLocation";
            this.rbOriginalLocation.TabStop = true;
            this.rbOriginalLocation.UseVisualStyleBackColor = true;
            this.rbOriginalLocation.CheckedChanged += new System.EventHandler(this.OnRbOriginalLocationCheckedChanged);
            // 
            // treeListViewRestoreItems
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.treeListViewRestoreItems, 4);
            this.treeListViewRestoreItems.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.treeListViewRestoreItems, "treeListViewRestoreItems");
            this.treeListViewRestoreItems.Name = "treeListViewRestoreItems";
            this.treeListViewRestoreItems.ReaderManager = null;
            this.treeListViewRestoreItems.TabStop = false;
            // 
            // lblDateCreatedValue
            // 
            resources.ApplyResources(this.lblDateCreatedValue, "lblDateCreatedValue");
            this.lblDateCreatedValue.Name = "lblDateCreatedValue";
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 200;
            this.updateTimer.Tick += new System.EventHandler(this.OnUpdateTimerTick);
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lblCreatedIn
            // 
            resources.ApplyResources(this.lblCreatedIn, "lblCreatedIn");
            this.lblCreatedIn.Name = "lblCreatedIn";
            // 
            // lblArchiveVersion
            // 
            resources.ApplyResources(this.lblArchiveVersion, "lblArchiveVersion");
            this.lblArchiveVersion.Name = "lblArchiveVersion";
            // 
            // lblCreatedInValue
            // 
            resources.ApplyResources(this.lblCreatedInValue, "lblCreatedInValue");
            this.lblCreatedInValue.Name = "lblCreatedInValue";
            // 
            // lblArchiveVersionValue
            // 
            resources.ApplyResources(this.lblArchiveVersionValue, "lblArchiveVersionValue");
            this.lblArchiveVersionValue.Name = "lblArchiveVersionValue";
            // 
            // RestoreOptionsForm
            // 
            this.AcceptButton = this.buttonStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RestoreOptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnFormHelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnFormHelpRequested);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.grDestination.ResumeLayout(false);
            this.grDestination.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblDateCreated;
        private System.Windows.Forms.Label lblContent_ttl;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonUnselectAll;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblDateCreatedValue;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lblTotalSize;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Label lblTotalSize_ttl;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox grDestination;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxLocation;
        private System.Windows.Forms.RadioButton rbOther;
        private System.Windows.Forms.RadioButton rbOriginalLocation;
        private RestoreTreeControl treeListViewRestoreItems;
        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox txtComment;
        private System.Windows.Forms.TextBox txtOrignalLocation;
        private System.Windows.Forms.ImageList m_ImageList;
        private System.Windows.Forms.Label lblCreatedInValue;
        private System.Windows.Forms.Label lblCreatedIn;
        private System.Windows.Forms.Label lblArchiveVersion;
        private System.Windows.Forms.Label lblArchiveVersionValue;
    }
}
