/*
 * Shows a procedure's associated files as a scrollable two-by-two grid of icon-and-name tiles, and
 * opens a file when its tile is double-clicked. The Procedure setter and the sequence definition's
 * Committed event reset the scroll bar and call UpdateControls, which fills the four tiles from
 * the current scroll row through GetAssociatedFile and UpdateAttachmentPanel. A single click
 * stores the file in HighlightedFile, which recolours the tile that FindAttachmentPanel locates
 * through the Tag set during filling. A message filter, added in OnLoad and removed in Dispose,
 * clears the highlight when the left button is pressed outside the control. Double-clicking opens
 * a shortcut's target path if it has one, or else a temporary copy, through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Common;
using Mivotor.Chromeleon.Data;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using log4net;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public partial class AssociatedFilesControl: UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssociatedFilesControl"/> class.
        /// </summary>
        public AssociatedFilesControl()
        {
            InitializeComponent();

            // One scroll step moves by one row of two tiles. With LargeChange at 1, the highest
            // value the user can reach equals Maximum, so CalculateMaximumScroll can return the
            // last row index directly.
            m_ScrollBarVertical.SmallChange = 1;
            m_ScrollBarVertical.LargeChange = 1;

            // This replaces the designer's silver border with the same colour that
            // RemovePanelHighlight restores, so tiles look the same before and after they are
            // highlighted.
            m_PanelFirstAttachment.BorderColor = Office2007Colors.Default.GroupBarHeaderColorDark;
            m_PanelSecondAttachment.BorderColor = Office2007Colors.Default.GroupBarHeaderColorDark;
            m_PanelThirdAttachment.BorderColor = Office2007Colors.Default.GroupBarHeaderColorDark;
            m_PanelFourthAttachment.BorderColor = Office2007Colors.Default.GroupBarHeaderColorDark;
        }
                                                                           
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="AssociatedFilesControl"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Application keeps the filter, and the filter holds this control, so it must be
                // removed here or clicks would keep reaching a disposed control.
                if (m_MouseClickMessageFilter != null)
                {
                    Application.RemoveMessageFilter(m_MouseClickMessageFilter);
                    m_MouseClickMessageFilter = null;
                }

                if (m_Procedure != null)
                {
                    if (m_Procedure.SequenceDefinition != null)
                    {
                        m_Procedure.SequenceDefinition.Committed -= OnSequenceDefinitionCommitted;
                    }

                    m_Procedure = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the <see cref="UserControl.Load"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                // The filter is only installed at run time, so the designer never gets a
                // process-wide hook.
                m_MouseClickMessageFilter = new LButtonDownMessageFilter(this);
                Application.AddMessageFilter(m_MouseClickMessageFilter);

                UpdateControls();
            }
        }

        private static void AddPanelHighlight(GradientPanel panel)
        {
            // The highlight colour itself marks a tile as highlighted, so this check keeps a
            // highlight from being applied twice. A null panel means the file is scrolled out of
            // view.
            if (panel != null && panel.BackColor != m_PanelHighlightColor)
            {
                panel.BackColor = m_PanelHighlightColor;
                panel.BorderSingle = ButtonBorderStyle.Dotted;
                panel.BorderColor = Color.Black;
            }
        }

        private static int CalculateMaximumScroll(IProcedure procedure)
        {
            // Returns the highest scroll row. For 5 files: 5 / 2 = 2, then 2 - (2 - 1) = 1, so row
            // 1 shows files 2 to 4. For 4 files: 2 - (2 - 0) = 0, so there is no scrolling. For 7
            // files: 3 - (2 - 1) = 2. Fewer than 2 files gives 0.
            int maximum = procedure != null ? procedure.SequenceDefinition.AssociatedFiles.Count / m_AttachmentsPerRow : 0;

            if (maximum > 0)
            {
                maximum = maximum - (m_AttachmentsPerRow - procedure.SequenceDefinition.AssociatedFiles.Count % m_AttachmentsPerRow);

                if (maximum < 0)
                {
                    maximum = 0;
                }
            }

            return maximum;
        }

        private static string CreateTempAssociatedFile(IAssociatedFile associatedFile)
        {
            string path = GetTempFilePath(associatedFile.Name);

            // Exceptions from Create are caught and not reported, and the path is returned in
            // either case.
            try
            {
                associatedFile.Create(path);
            }
            catch (Exception)
            {
            }

            return path;
        }

        private GradientPanel FindAttachmentPanel(IAssociatedFile associatedFile)
        {
            // Controls[0] is the label, which is added to each panel before its picture box. The
            // result is null when the file is not in one of the four visible tiles.
            return m_TableLayoutAttachments.Controls.OfType<GradientPanel>()
                .FirstOrDefault(panel => panel.Controls.Count > 0 && panel.Controls[0].Tag == associatedFile);
        }

        private IAssociatedFile GetAssociatedFile(int offset)
        {
            // The first visible file is the scroll row times two. For example, scroll value 1 with
            // offset 3 gives file 5. An offset past the end of the list yields null, which hides
            // that tile.
            int index = m_ScrollBarVertical.Value * m_AttachmentsPerRow;

            return Procedure == null || Procedure.SequenceDefinition.AssociatedFiles.Count <= index + offset
                ? null
                : Procedure.SequenceDefinition.AssociatedFiles[index + offset];
        }

        private Label GetAttachmentLabel(int index)
        {
            // Tile indexes follow the table layout: 0 is top left, 1 top right, 2 bottom left and
            // 3 bottom right. The picture box and panel lookups below use the same order, and any
            // other index throws.
            switch (index)
            {
                case 0:
                    return m_LabelFirstAttachment;

                case 1:
                    return m_LabelSecondAttachment;

                case 2:
                    return m_LabelThirdAttachment;

                case 3:
                    return m_LabelFourthAttachment;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        private GradientPanel GetAttachmentPanel(int index)
        {
            switch (index)
            {
                case 0:
                    return m_PanelFirstAttachment;

                case 1:
                    return m_PanelSecondAttachment;

                case 2:
                    return m_PanelThirdAttachment;

                case 3:
                    return m_PanelFourthAttachment;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        private PictureBox GetAttachmentPictureBox(int index)
        {
            switch (index)
            {
                case 0:
                    return m_PictureBoxFirstAttachment;

                case 1:
                    return m_PictureBoxSecondAttachment;

                case 2:
                    return m_PictureBoxThirdAttachment;

                case 3:
                    return m_PictureBoxFourthAttachment;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        private static string GetTempFilePath(string name)
        {
            string path = string.Empty;
            string extension = Path.GetExtension(name);

            // A name with no extension yields an empty path, which LaunchAssociatedFile treats as
            // nothing to open.
            if (!string.IsNullOrEmpty(extension))
            {
                bool unique = false;

                while (!unique)
                {
                    // Path.GetTempFileName creates a unique zero-byte file. The file's extension,
                    // such as ".pdf" for "report.pdf", is appended so the shell picks the right
                    // application. The loop repeats until no file exists at that path yet. On the
                    // first pass path is still empty, so the middle term adds nothing.
                    path = Path.GetFullPath(Path.GetTempFileName()) + Path.GetFileNameWithoutExtension(path) + extension;
                    unique = !File.Exists(path);
                }
            }

            return path;
        }

        private IAssociatedFile HighlightedFile
        {
            get
            {
                return m_HighlightedFile;
            }

            set
            {
                // The old tile is un-highlighted before the field changes, because
                // FindAttachmentPanel locates it through the old file.
                if (!ReferenceEquals(value, m_HighlightedFile))
                {
                    if (m_HighlightedFile != null)
                    {
                        RemovePanelHighlight(FindAttachmentPanel(m_HighlightedFile));
                    }

                    m_HighlightedFile = value;

                    if (m_HighlightedFile != null)
                    {
                        AddPanelHighlight(FindAttachmentPanel(m_HighlightedFile));
                    }
                }
            }
        }

        private static void LaunchAssociatedFile(IAssociatedFile associatedFile, IWin32Window ownerWindow)
        {
            // A shortcut uses its stored path. If there is no stored path, or the file is not a
            // shortcut, the content is written to a temporary file first.
            string path = associatedFile.Shortcut ? associatedFile.ShortcutPath : string.Empty;

            if (string.IsNullOrEmpty(path))
            {
                path = CreateTempAssociatedFile(associatedFile);
            }

            if (!string.IsNullOrEmpty(path))
            {
                LaunchAssociatedFile(path, ownerWindow);
            }
        }

        private static void LaunchAssociatedFile(string path, IWin32Window ownerWindow)
        {
            Process process = new Process();

            process.StartInfo = new ProcessStartInfo();
            // Shell execution opens the file in the application associated with its type instead
            // of running it as a program. A start failure is shown in a message box owned by the
            // given window, and Close releases the process handle in every case.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = path;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;

            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ownerWindow, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                process.Close();
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IProcedure Procedure
        {
            get
            {
                return m_Procedure;
            }

            set
            {
                // The old sequence definition is unsubscribed before the swap, so a procedure that
                // is no longer shown cannot trigger updates.
                if (!ReferenceEquals(value, m_Procedure))
                {
                    if (m_Procedure != null && m_Procedure.SequenceDefinition != null)
                    {
                        m_Procedure.SequenceDefinition.Committed -= OnSequenceDefinitionCommitted;
                    }

                    m_Procedure = value;
                    // The scroll value is reset before the tiles are filled, so they start at the
                    // first file. Maximum is set only afterwards, and only when a procedure is
                    // present.
                    m_ScrollBarVertical.Value = 0;

                    UpdateControls();

                    if (m_Procedure != null)
                    {
                        m_ScrollBarVertical.Maximum = CalculateMaximumScroll(m_Procedure);

                        if (m_Procedure.SequenceDefinition != null)
                        {
                            m_Procedure.SequenceDefinition.Committed += OnSequenceDefinitionCommitted;
                        }
                    }
                }
            }
        }

        private static void RemovePanelHighlight(GradientPanel panel)
        {
            // A panel is only restored if it still has the highlight colour, so calling this on a
            // tile that is not highlighted does nothing.
            if (panel != null && panel.BackColor == m_PanelHighlightColor)
            {
                panel.BackColor = Color.Transparent;
                panel.BorderSingle = ButtonBorderStyle.Solid;
                panel.BorderColor = Office2007Colors.Default.GroupBarHeaderColorDark;
            }
        }

        private void UpdateAttachmentPanel(int index, IAssociatedFile associatedFile)
        {
            GradientPanel panelAttachment = GetAttachmentPanel(index);

            if (associatedFile != null)
            {
                PictureBox pictureBoxAttachment = GetAttachmentPictureBox(index);

                Icon icon = null;

                try
                {
                    // The icon is turned into a bitmap and then disposed in finally. If the lookup
                    // fails, the tile shows no image, the error is logged, and the tile is still
                    // filled.
                    icon = NativeMethods.GetIconFromExtension(Path.GetExtension(associatedFile.Name), associatedFile.Shortcut, false);
                    pictureBoxAttachment.Image = icon != null ? icon.ToBitmap() : null;
                }
                catch (Exception ex)
                {
                    pictureBoxAttachment.Image = null;
                    s_Log.Error(string.Empty, ex);
                }
                finally
                {
                    if (icon != null)
                    {
                        icon.Dispose();
                    }
                }

                // The label and the picture box both carry the file in their Tag. The click
                // handlers read it from there, and FindAttachmentPanel matches on the label's
                // copy.
                pictureBoxAttachment.Tag = associatedFile;
                m_ToolTip.SetToolTip(pictureBoxAttachment, associatedFile.Name);

                Label labelAttachment = GetAttachmentLabel(index);
                labelAttachment.Text = associatedFile.Name;
                labelAttachment.Tag = associatedFile;
                m_ToolTip.SetToolTip(labelAttachment, associatedFile.Name);

                pictureBoxAttachment.Visible = true;
                panelAttachment.Visible = true;
            }
            else
            {
                panelAttachment.Visible = false;
            }
        }

        private void UpdateControls()
        {
            // The highlight is cleared and then set again after the tiles are refilled, so it
            // follows the file to its new tile. If the file is scrolled out of view, the highlight
            // stays on no tile.
            IAssociatedFile highlightedFile = HighlightedFile;
            HighlightedFile = null;

            if (Procedure == null || Procedure != null && Procedure.SequenceDefinition.AssociatedFiles.Count == 0)
            {
                // With no files, the control shrinks to one row of tiles and shows a message in
                // the first tile. That label's Tag is null, so clicking it clears the highlight
                // and double-clicking it does nothing.
                Height = (m_TableLayoutAttachments.Height / 2) + Padding.Vertical;

                m_PanelFirstAttachment.Visible = true;
                m_LabelFirstAttachment.Text = Properties.Resources.NoAssociatedFilesText;
                m_LabelFirstAttachment.Tag = null;
                m_ToolTip.SetToolTip(m_LabelFirstAttachment, Properties.Resources.NoAssociatedFilesText);

                m_PictureBoxFirstAttachment.Visible = false;
                m_PanelSecondAttachment.Visible = false;
                m_PanelThirdAttachment.Visible = false;
                m_PanelFourthAttachment.Visible = false;

                m_ScrollBarVertical.Visible = false;
            }
            else
            {
                for (int index = 0; index < m_VisibleAttachmentsCount; index++)
                {
                    UpdateAttachmentPanel(index, GetAssociatedFile(index));
                }

                // More than two files need both rows. For example, 3 files give the full table
                // height and 2 files give half of it, plus padding in both cases.
                Height = (Procedure.SequenceDefinition.AssociatedFiles.Count > (m_VisibleAttachmentsCount / 2)
                    ? m_TableLayoutAttachments.Height
                    : (m_TableLayoutAttachments.Height / 2)) + Padding.Vertical;

                // The scroll bar only appears when the files do not fit in the four tiles.
                m_ScrollBarVertical.Visible = Procedure.SequenceDefinition.AssociatedFiles.Count > m_VisibleAttachmentsCount;
            }

            HighlightedFile = highlightedFile;
        }

        private void OnAttachmentClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            // Only the label and picture box are wired to this handler. A tile whose Tag holds no
            // file sets the highlight to null.
            HighlightedFile = control.Tag as IAssociatedFile;
        }

        private void OnAttachmentDoubleClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            IAssociatedFile associatedFile = control.Tag as IAssociatedFile;

            if (associatedFile != null)
            {
                LaunchAssociatedFile(associatedFile, FindForm());
            }
        }

        private void OnScrollBarVerticalValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void OnSequenceDefinitionCommitted(object sender, DataItemCommittedEventArgs e)
        {
            // The number of files may have changed, so the limit is recalculated before the value
            // is reset to the first row.
            m_ScrollBarVertical.Maximum = CalculateMaximumScroll(Procedure);
            m_ScrollBarVertical.Value = 0;
            UpdateControls();
        }

        private IAssociatedFile m_HighlightedFile;
        private LButtonDownMessageFilter m_MouseClickMessageFilter;
        private IProcedure m_Procedure;

        /// <summary>
        /// This must match the two columns of the table layout. m_VisibleAttachmentsCount matches
        /// its four cells.
        /// </summary>
        private static readonly int m_AttachmentsPerRow = 2;
        private static readonly Color m_PanelHighlightColor = Color.FromArgb(203, 218, 240);
        private static readonly int m_VisibleAttachmentsCount = 4;
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(AssociatedFilesControl));

        /// <summary>
        /// Sees every message the application dispatches, so a press anywhere outside the control,
        /// including in other windows of the application, removes the highlight.
        /// </summary>
        private class LButtonDownMessageFilter: IMessageFilter
        {
            public LButtonDownMessageFilter(AssociatedFilesControl control)
            {
                m_Control = control;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == 0x0201 /* WM_LBUTTONDOWN */)
                {
                    // The mouse position is converted to this control's coordinates and tested
                    // against its client area. Presses inside the control are left to the tile
                    // click handlers.
                    if (!m_Control.ClientRectangle.Contains(m_Control.PointToClient(Control.MousePosition)))
                    {
                        m_Control.HighlightedFile = null;
                    }
                }

                // Returning false lets every message continue to its target, so the filter only
                // watches and never consumes input.
                return false;
            }

            private AssociatedFilesControl m_Control;
        }
    }
}
