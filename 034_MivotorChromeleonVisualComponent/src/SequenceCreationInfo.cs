/*
 * Shows the messages produced while creating a sequence in a dialog, one grid row per message with
 * an icon for its level. The public constructor chains to the protected one, which registers one
 * image per level under the level's name before any lookup runs. The constructor then turns the
 * non-empty messages into rows. Grid events draw each row's icon, lock column widths and block the
 * grid's own copy, so copying only goes through the context menu or Ctrl+C, both of which join the
 * messages one per line.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using Syncfusion.Windows.Forms.Grid;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using System.Text;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal class SequenceCreationInfo : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// One grid row: ImageIndex points into m_InfoImageList and Message is the text shown.
        /// </summary>
        private class InfoItem
        {
            public string Icon { get; set; }
            public string Message { get; set; }
            public int ImageIndex { get; set; }
        }

        /// <summary>
        /// Kept after construction so the context menu can decide whether Copy is enabled.
        /// </summary>
        private IEnumerable<ICreationInfoItem> m_CreationInfo;

        private IContainer components;
        private Button m_OkButton;
        private Label label1;
        private FormBackgroundPanel formBackgroundPanel1;
        private ImageList m_InfoImageList;
        private ContextMenuStrip m_ContextMenu;
        private ToolStripMenuItem m_CopyToolStripMenuItem;
        private GridListControl m_InfoView;

        public SequenceCreationInfo(bool creationSucceeded, IEnumerable<ICreationInfoItem> info): this()
        {
            Text = creationSucceeded ? Resources.SequenceCreationSucceeded : Resources.SequenceCreationFailed;
            m_CreationInfo = info;

            m_InfoView.BeginUpdate();
            var dataSource = new List<InfoItem>();

            // Items with a null or empty message get no row, so row N of the grid is not always
            // item N of the sequence.
            foreach (var item in m_CreationInfo)
            {
                // Looks up the image by the level's name as registered in the protected
                // constructor; ImageList returns -1 for a key it does not hold.
                int imageIndex = m_InfoImageList.Images.IndexOfKey(item.Level.ToString());

                if (!string.IsNullOrEmpty(item.CreationInfo))
                {
                    var infoItem = new InfoItem() { Message = item.CreationInfo,
                                                    ImageIndex = imageIndex};
                    dataSource.Add(infoItem);
                }
            }
            m_InfoView.DataSource = dataSource;
            m_InfoView.EndUpdate();

            // Fixes the icon column at the image width plus 4 pixels of padding; the same value as
            // MinResizeColSize keeps it from shrinking below that.
            m_InfoView.Grid.ColWidths[1] = m_InfoImageList.ImageSize.Width + 4;
            m_InfoView.Grid.MinResizeColSize = m_InfoImageList.ImageSize.Width + 4;
            m_InfoView.Grid.RowHeights.ResizeToFit(GridRangeInfo.Table());
        }

        protected SequenceCreationInfo()
        {
            InitializeComponent();

            m_InfoImageList.Images.Add(CreationLogLevel.Error.ToString(), Resources.Error);
            m_InfoImageList.Images.Add(CreationLogLevel.Warning.ToString(), Resources.Warning);
            m_InfoImageList.Images.Add(CreationLogLevel.Info.ToString(), Resources.Info);

            m_InfoView.ImageList = m_InfoImageList;
            m_InfoView.Grid.PrepareViewStyleInfo += OnGridPrepareViewStyleInfo;
            m_InfoView.Grid.ResizingColumns += OnGridResizingColumns;
            m_InfoView.Grid.Model.ClipboardCanCopy += OnModelClipboardCanCopy;
        }

        /// <summary>
        /// Row heights are fitted again whenever the form changes size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            m_InfoView.Grid.RowHeights.ResizeToFit(GridRangeInfo.Table());
        }

        /// <summary>
        /// Reporting the copy as handled with a false result stops the grid's built-in clipboard
        /// copy.
        /// </summary>
        private static void OnModelClipboardCanCopy(object sender, GridCutPasteEventArgs e)
        {
            e.Result = false;
            e.Handled = true;
        }

        /// <summary>
        /// Cancels every column resize the user starts.
        /// </summary>
        private static void OnGridResizingColumns(object sender, GridResizingColumnsEventArgs e)
        {
            e.Cancel = true;
        }

        private void OnGridPrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
        {
            e.Style.Borders.All = new GridBorder(GridBorderStyle.Solid);
            e.Style.TextMargins.Left = 2;
            e.Style.TextMargins.Right = 2;
            e.Style.TextMargins.Top = 2;
            e.Style.VerticalAlignment = GridVerticalAlignment.Top;

            if (e.RowIndex == 0 && e.ColIndex == 1)
            {
                e.Style.Text = string.Empty; // Clear the empty column header.
            }

            // Data rows start at grid row 1, so row 1 maps to dataSource[0]; the count check skips
            // rows without an item.
            if (e.RowIndex > 0 && e.ColIndex == 1)
            {
                var dataSource = m_InfoView.DataSource as List<InfoItem>;
                if (dataSource != null && dataSource.Count > e.RowIndex - 1)
                {
                    var item = dataSource[e.RowIndex - 1];

                    e.Style.CellType = "Image";
                    e.Style.CellValue = m_InfoImageList.Images[item.ImageIndex];
                    e.Style.HorizontalAlignment = GridHorizontalAlignment.Center;
                }
            }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCopyToolStripMenuItemClick(object sender, EventArgs e)
        {
            CopyListToClipboard(m_InfoView);
        }

        /// <summary>
        /// Counts the sequence passed to the constructor, so items whose messages were filtered out
        /// still count.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            if (m_CreationInfo != null && m_CreationInfo.Count() > 0)
            {
                m_CopyToolStripMenuItem.Enabled = true;
            }
            else
            {
                m_CopyToolStripMenuItem.Enabled = false;
            }
        }

        private void OnSequenceCreationInfoKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy. KeyPreview lets
            // the form see the key before the grid.
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                CopyListToClipboard(m_InfoView);
            }
        }

        /// <summary>
        /// Only InfoItem rows are copied. When no text results, the clipboard is left unchanged.
        /// </summary>
        public void CopyListToClipboard(GridListControl lc)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in lc.Items)
            {
                var infoItem = item as InfoItem;
                if (infoItem != null)
                {
                    builder.AppendLine(infoItem.Message);
                }
            }

            var text = builder.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK button is both the accept and the cancel button, and the grid's context menu is
        /// m_ContextMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceCreationInfo));
            this.m_OkButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_InfoView = new Syncfusion.Windows.Forms.Grid.GridListControl();
            this.m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_InfoImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_InfoView)).BeginInit();
            this.m_ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_OkButton
            // 
            resources.ApplyResources(this.m_OkButton, "m_OkButton");
            this.m_OkButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_OkButton.Name = "m_OkButton";
            this.m_OkButton.UseVisualStyleBackColor = true;
            this.m_OkButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_OkButton);
            this.formBackgroundPanel1.Controls.Add(this.m_InfoView);
            this.formBackgroundPanel1.Controls.Add(this.label1);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // m_InfoView
            // 
            resources.ApplyResources(this.m_InfoView, "m_InfoView");
            this.m_InfoView.BackColor = System.Drawing.SystemColors.Control;
            this.m_InfoView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_InfoView.ContextMenuStrip = this.m_ContextMenu;
            this.m_InfoView.FillLastColumn = true;
            this.m_InfoView.ItemHeight = 17;
            this.m_InfoView.MultiColumn = true;
            this.m_InfoView.Name = "m_InfoView";
            this.m_InfoView.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_InfoView.Properties.DisplayVertLines = false;
            this.m_InfoView.SelectedIndex = -1;
            this.m_InfoView.ShowColumnHeader = false;
            this.m_InfoView.TopIndex = 0;
            // 
            // m_ContextMenu
            // 
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_CopyToolStripMenuItem});
            this.m_ContextMenu.Name = "m_ContextMenu";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            // 
            // m_CopyToolStripMenuItem
            // 
            this.m_CopyToolStripMenuItem.Image = Resources.Copy_16x16;
            this.m_CopyToolStripMenuItem.Name = "m_CopyToolStripMenuItem";
            resources.ApplyResources(this.m_CopyToolStripMenuItem, "m_CopyToolStripMenuItem");
            this.m_CopyToolStripMenuItem.Click += new System.EventHandler(this.OnCopyToolStripMenuItemClick);
            // 
            // m_InfoImageList
            // 
            this.m_InfoImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_InfoImageList, "m_InfoImageList");
            this.m_InfoImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // SequenceCreationInfo
            // 
            this.AcceptButton = this.m_OkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_OkButton;
            this.Controls.Add(this.formBackgroundPanel1);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SequenceCreationInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSequenceCreationInfoKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_InfoView)).EndInit();
            this.m_ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
