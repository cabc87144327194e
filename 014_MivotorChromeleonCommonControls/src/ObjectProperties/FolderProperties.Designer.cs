namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class FolderProperties
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderProperties));
            this.m_GradientPanel = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_PictureBoxProgress = new System.Windows.Forms.PictureBox();
            this.m_GridListFolderItem = new Syncfusion.Windows.Forms.Grid.GridListControl();
            this.m_GeneralProperties = new GeneralProperties();
            this.m_Locked = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_BackgroundWorkerStatistics = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).BeginInit();
            this.m_GradientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridListFolderItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_Locked)).BeginInit();
            this.SuspendLayout();
            // 
            // m_GradientPanel
            // 
            resources.ApplyResources(this.m_GradientPanel, "m_GradientPanel");
            this.m_GradientPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_GradientPanel.Controls.Add(this.m_PictureBoxProgress);
            this.m_GradientPanel.Controls.Add(this.m_GridListFolderItem);
            this.m_GradientPanel.Controls.Add(this.m_GeneralProperties);
            this.m_GradientPanel.Controls.Add(this.m_Locked);
            this.m_GradientPanel.Name = "m_GradientPanel";
            this.m_GradientPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // m_PictureBoxProgress
            // 
            resources.ApplyResources(this.m_PictureBoxProgress, "m_PictureBoxProgress");
            this.m_PictureBoxProgress.Image = Properties.Resources.UpdateProgress;
            this.m_PictureBoxProgress.Name = "m_PictureBoxProgress";
            this.m_PictureBoxProgress.TabStop = false;
            // 
            // m_GridListFolderItem
            // 
            this.m_GridListFolderItem.AllowResizeColumns = false;
            resources.ApplyResources(this.m_GridListFolderItem, "m_GridListFolderItem");
            this.m_GridListFolderItem.AutoSizeColumns = false;
            this.m_GridListFolderItem.BackColor = System.Drawing.SystemColors.Control;
            this.m_GridListFolderItem.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_GridListFolderItem.FillLastColumn = true;
            this.m_GridListFolderItem.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2003;
            this.m_GridListFolderItem.MultiColumn = true;
            this.m_GridListFolderItem.Name = "m_GridListFolderItem";
            this.m_GridListFolderItem.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_GridListFolderItem.SelectedIndex = -1;
            this.m_GridListFolderItem.ThemesEnabled = true;
            this.m_GridListFolderItem.TopIndex = 0;
            this.m_GridListFolderItem.Resize += new System.EventHandler(this.OnGridResize);
            // 
            // m_GeneralProperties
            // 
            resources.ApplyResources(this.m_GeneralProperties, "m_GeneralProperties");
            this.m_GeneralProperties.BackColor = System.Drawing.Color.Transparent;
            this.m_GeneralProperties.Name = "m_GeneralProperties";
            // 
            // m_Locked
            // 
            this.m_Locked.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_Locked, "m_Locked");
            this.m_Locked.Name = "m_Locked";
            this.m_Locked.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_Locked.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_Locked.ThemesEnabled = false;
            this.m_Locked.CheckStateChanged += new System.EventHandler(this.OnLockStateChanged);
            // 
            // m_BackgroundWorkerStatistics
            // 
            this.m_BackgroundWorkerStatistics.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnStatisticsDoWork);
            this.m_BackgroundWorkerStatistics.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnStatisticsCompleted);
            // 
            // FolderProperties
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.m_GradientPanel);
            this.Name = "FolderProperties";
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).EndInit();
            this.m_GradientPanel.ResumeLayout(false);
            this.m_GradientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridListFolderItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_Locked)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.GradientPanel m_GradientPanel;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_Locked;
        private GeneralProperties m_GeneralProperties;
        private Syncfusion.Windows.Forms.Grid.GridListControl m_GridListFolderItem;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.ComponentModel.BackgroundWorker m_BackgroundWorkerStatistics;
        private System.Windows.Forms.PictureBox m_PictureBoxProgress;
    }
}
