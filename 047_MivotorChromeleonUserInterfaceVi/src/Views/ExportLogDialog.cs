/*
 * Shows a batch export log as a list view whose rows can be grouped either by injection or by file
 * format, and lets the user open an exported file from it. The constructor registers the icons,
 * the two grouping choices and the menu and mouse handlers on the base dialog's list view.
 * AddToList then turns each file log entry into a row, choosing its group, icon and text by the
 * active grouping. An earlier row for the same file name is usually removed before the new one is
 * added, but concatenated files and external program entries follow their own rules. Double-click
 * and the context menu both check CanOpenFile before OpenFile hands the file name to the shell.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class ExportLogDialog : ReportLogDialog
    {
        /// <summary>
        /// Keys into the inherited ImageList. The constructor registers an image under each key and
        /// GetImageKey maps file formats back to them, so both places must use the same strings.
        /// </summary>
        private const string ImageKey_Sequence = "{Sequence}";
        private const string ImageKey_Pdf = "{Pdf}";
        private const string ImageKey_Excel = "{Xls}";
        private const string ImageKey_Txt = "{Txt}";
        private const string ImageKey_Program = "{Program}";
        private const string ImageKey_GAML = "{GAML}";
        private const string ImageKey_AnDI = "{AnDI}";
        private const string ImageKey_RAW = "{RAW}";
        private const string ImageKey_SLD = "{SLD}";
        private const string ImageKey_Cmbx = "{Cmbx}";

        /// <summary>
        /// Identity tokens for the two grouping choices; AddToList compares the incoming group item
        /// against them by reference to pick a layout.
        /// </summary>
        private ReportLogDialog.GroupItem m_GroupByInjection;
        private ReportLogDialog.GroupItem m_GroupByFileFormat;

        /// <summary>
        /// Created and owned by this dialog, set as the list view's context menu, and released in
        /// Dispose.
        /// </summary>
        private ContextMenuStrip m_ContextMenu;

        private ExportLogDialog()
        {
        }
    
        public ExportLogDialog(ExportLog exportLog)
            : base(exportLog)
        {
            // The menu holds a single Open File item; it is shown or suppressed by cancelling the
            // Opening event, not by enabling the item.
            m_ContextMenu = new ContextMenuStrip();
            
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Resources.ExportLogDialog_ContextMenu_OpenFile);
            m_ContextMenu.Items.Add(menuItem);
            
            ListView.ContextMenuStrip = m_ContextMenu; 

            Text = Resources.BatchExportLogDialogTitle;

            // GAML, AnDI and RAW share the same generic export picture but keep separate keys.
            ImageList.Images.Add(ImageKey_Sequence,   Resources.Sequence_16x16);
            ImageList.Images.Add(ImageKey_Pdf,        Resources.PDFFormat_16x16);
            ImageList.Images.Add(ImageKey_Excel,      Resources.ExcelFormat_16x16);
            ImageList.Images.Add(ImageKey_Txt,        Resources.TextFormat_16x16);
            ImageList.Images.Add(ImageKey_Program,    Resources.ExternalProgram_16x16);
            ImageList.Images.Add(ImageKey_GAML,       Resources.Export_16x16);
            ImageList.Images.Add(ImageKey_AnDI,       Resources.Export_16x16);
            ImageList.Images.Add(ImageKey_RAW,        Resources.Export_16x16);
            ImageList.Images.Add(ImageKey_SLD,        Resources.Sample_16x16);
            ImageList.Images.Add(ImageKey_Cmbx,       Resources.TransferFile_general);

            m_GroupByInjection = new GroupItem(Resources.BatchResultLogCombo_GroupByInjections);
            m_GroupByFileFormat = new GroupItem(Resources.BatchResultLogCombo_GroupByFileFormat);
            
            AddToGroupByComboBox(m_GroupByInjection);
            AddToGroupByComboBox(m_GroupByFileFormat);

            // Grouping by injection is the initial choice.
            SelectGroup(m_GroupByInjection);

            m_ContextMenu.Opening += new CancelEventHandler(OnContextMenu_Opening);
            menuItem.Click += new EventHandler(OnItemOpen_Click);
            ListView.MouseDoubleClick += new MouseEventHandler(OnListView_MouseDoubleClick);
        }

        /// <summary>
        /// The base dialog is disposed first; the context menu is released only on explicit
        /// disposal, never from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            if (disposing && (m_ContextMenu != null)) {
                m_ContextMenu.Dispose();
            }
        }

        /// <summary>
        /// Non-file entries fall through to the base dialog. Every row created here stores its
        /// FileLogItem in Tag, which GetListViewItem and the open handlers rely on to find the file
        /// behind a row.
        /// </summary>
        protected override void AddToList(LogItem logItem, GroupItem groupItem)
        {
            FileLogItem fileLogItem = logItem as FileLogItem;

            if (fileLogItem == null) {
                base.AddToList(logItem, groupItem);
                return;
            }
            
            // An earlier row for the same file is dropped unless this entry is concatenated or
            // comes from an external program. As a result, each injection that fed a concatenated
            // file keeps its own row under its injection group.
            if (groupItem == m_GroupByInjection) {
                ListViewItem singleFileLogItem = GetListViewItem(fileLogItem);

                if ((singleFileLogItem != null) && 
                    !fileLogItem.ConcatenateFiles && 
                    (fileLogItem.FileFormat != FileFormat.ExternalProgram)) {
                    ListView.Items.Remove(singleFileLogItem);
                }

                ListViewGroup listGroup = base.GetOrCreateAndAddListViewGroup(fileLogItem.Injection);
                if (listGroup == null) {
                    listGroup = DefaultListViewGroup;
                }

                // A successful entry shows its file format icon; a failed one shows the icon for
                // its log item type.
                String imageKey;
                if (fileLogItem.ReportSucceeded) {
                    imageKey = GetImageKey(fileLogItem.FileFormat);
                }
                else {
                    imageKey = ReportLogDialog.GetImageKey(logItem.LogItemType);
                }

                ListViewItem listItem = new ListViewItem(fileLogItem.ToString(FileLogItem.OutputFormat.GroupByInjections), imageKey, listGroup);
                listItem.Tag = fileLogItem;
                ListView.Items.Add(listItem);
            }
            else if (groupItem == m_GroupByFileFormat) {
                // Rows go into one group per format, and a successful entry shows its injection's
                // icon rather than the format's.
                ListViewGroup listGroup = GetOrCreateAndAddListViewGroup(fileLogItem.FileFormat);
                if (listGroup == null) {
                    listGroup = DefaultListViewGroup;
                }

                String imageKey;
                if (fileLogItem.ReportSucceeded) {
                    imageKey = base.GetImageKey(fileLogItem.Injection);
                }
                else {
                    imageKey = ReportLogDialog.GetImageKey(logItem.LogItemType);
                }

                // Any earlier row for the same file is removed regardless of ConcatenateFiles,
                // except for external program entries, which never replace one another.
                ListViewItem oldListLogItem = null;
                if (fileLogItem.FileFormat != FileFormat.ExternalProgram) {
                    oldListLogItem = GetListViewItem(fileLogItem);

                    if (oldListLogItem != null) {
                        ListView.Items.Remove(oldListLogItem);
                    }
                }

                // A concatenated file that already had a row is redrawn as one sequence row. For
                // example, three successful injections written to one concatenated PDF first give
                // a normal row, and then a single sequence row built from the third entry's text.
                ListViewItem listItem = null;
                if (fileLogItem.ConcatenateFiles && (oldListLogItem != null)) {
                    listItem = new ListViewItem(fileLogItem.ToString(FileLogItem.OutputFormat.GroupByFileFormats_ConcatenatedFile), ImageKey_Sequence, listGroup);
                }
                else {
                    listItem = new ListViewItem(fileLogItem.ToString(FileLogItem.OutputFormat.GroupByFileFormats), imageKey, listGroup);
                }
                listItem.Tag = fileLogItem;
                ListView.Items.Add(listItem);
            }
        }

        /// <summary>
        /// Finds the first row whose tagged FileLogItem has the same FileName, using ordinal
        /// equality. Failed entries and entries without a file name never match, so they never
        /// remove an existing row.
        /// </summary>
        private ListViewItem GetListViewItem(FileLogItem logItem)
        {
            if (!logItem.ReportSucceeded) {
                return null;
            }
            
            if (String.IsNullOrEmpty(logItem.FileName)) {
                return null;
            }
            else {
                foreach (ListViewItem item in ListView.Items) {
                    FileLogItem listViewLogItem = item.Tag as FileLogItem;

                    if ((listViewLogItem != null) && (listViewLogItem.FileName == logItem.FileName)) {
                        return item;
                    }
                }

                return null;
            }
        }

		/// <summary>
		/// Returns the group tagged with this format, creating one titled by GetFileFormatName and
		/// adding it when none exists, so this overload never returns null. Groups with a null Tag
		/// are skipped.
		/// </summary>
		private ListViewGroup GetOrCreateAndAddListViewGroup(FileFormat fileFormat)
        {
            foreach (ListViewGroup group in ListView.Groups)
            {
                if ((group.Tag != null) && ((FileFormat)group.Tag == fileFormat))
                {
                    return group;
                }
            }

            ListViewGroup groupToAdd = new ListViewGroup(GetFileFormatName(fileFormat));
            groupToAdd.Tag = fileFormat;
            ListView.Groups.Add(groupToAdd);

            return groupToAdd;
        }

        /// <summary>
        /// Maps a format to one of the keys registered in the constructor. Txt and TxtRawData share
        /// the text icon, and any format not listed yields an empty key.
        /// </summary>
        private static String GetImageKey(FileFormat fileFormat) {
            switch (fileFormat)
            {
                case FileFormat.Xls:
                    return ImageKey_Excel;
                case FileFormat.Pdf:
                    return ImageKey_Pdf;
                case FileFormat.TxtRawData:
                case FileFormat.Txt:
                    return ImageKey_Txt;
                case FileFormat.GAML:
                    return ImageKey_GAML;
                case FileFormat.AnDI:
                    return ImageKey_AnDI;
                case FileFormat.RAW:
                    return ImageKey_RAW;
                case FileFormat.ExternalProgram:
                    return ImageKey_Program;
                case FileFormat.SLD:
                    return ImageKey_SLD;
                case FileFormat.Cmbx:
                    return ImageKey_Cmbx;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Supplies the group header for a format; any format not listed produces a group with an
        /// empty header.
        /// </summary>
        private static String GetFileFormatName(FileFormat fileFormat) {
            switch (fileFormat)
            {
                case FileFormat.Xls:
                    return Resources.FileFormat_Excel;
                case FileFormat.Pdf:
                    return Resources.FileFormat_PDF; 
                case FileFormat.Txt:
                    return Resources.FileFormat_TextResults;
                case FileFormat.TxtRawData:
                    return Resources.FileFormat_TextRawData;
                case FileFormat.GAML:
                    return Resources.FileFormat_GAML;
                case FileFormat.AnDI:
                    return Resources.FileFormat_AnDI;
                case FileFormat.RAW:
                    return Resources.FileFormat_RAW;
                case FileFormat.ExternalProgram:
                    return Resources.ExternalProgram;
                case FileFormat.SLD:
                    return Resources.FileFormat_SLD;
                case FileFormat.Cmbx:
                    return Resources.FileFormat_Cmbx;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Passes the file name to Process.Start, which opens it with the application associated
        /// with the file. Any failure is reported through the error handler instead of escaping the
        /// UI event.
        /// </summary>
        private static void OpenFile(ListViewItem item) {
            FileLogItem logItem = item.Tag as FileLogItem; 
            
            if ((logItem != null) && !String.IsNullOrEmpty(logItem.FileName)) {
                try {
                    System.Diagnostics.Process.Start(logItem.FileName);
                }
                catch (Exception exception) {
                    ChromeleonExceptionHandler.ReportError(exception);
                }
            }
        }

        /// <summary>
        /// A row can be opened only if it is a successful file entry with a name and its format is
        /// not ExternalProgram, AnDI, RAW or SLD. For example, a successful PDF row passes, while a
        /// RAW row or a failed PDF row does not.
        /// </summary>
        private static bool CanOpenFile(ListViewItem item) {
            FileLogItem logItem = item.Tag as FileLogItem;

            if (logItem != null &&
                 !String.IsNullOrEmpty(logItem.FileName) &&
                 logItem.ReportSucceeded && 
                 logItem.FileFormat != FileFormat.ExternalProgram &&
                 logItem.FileFormat != FileFormat.AnDI &&
                 logItem.FileFormat != FileFormat.RAW &&
                 logItem.FileFormat != FileFormat.SLD) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a left double-click on an actual row opens it; a click on empty space hit-tests to
        /// no item.
        /// </summary>
        private void OnListView_MouseDoubleClick(object sender, MouseEventArgs e) { 
            if (e.Button == MouseButtons.Left) {
                ListViewHitTestInfo info = ListView.HitTest(e.X, e.Y);
                if ((info.Item != null) && CanOpenFile(info.Item)) {
                    OpenFile(info.Item);
                }
            }
        }

        /// <summary>
        /// The menu is suppressed when nothing is selected or when the first selected row cannot be
        /// opened, so the Open item appears only when it can act.
        /// </summary>
        private void OnContextMenu_Opening(object sender, CancelEventArgs e) {
            if ((ListView.SelectedItems.Count == 0) || !CanOpenFile(ListView.SelectedItems[0])) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Requires exactly one selected row. With several rows selected the menu can still appear,
        /// but clicking the item opens nothing.
        /// </summary>
        private void OnItemOpen_Click(object sender, EventArgs e) {
            if ((ListView.SelectedItems.Count == 1) && CanOpenFile(ListView.SelectedItems[0])) {
                OpenFile(ListView.SelectedItems[0]);
            }
        }

        /// <summary>
        /// Applies the form's designer resources inside a suspended layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportLogDialog));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            Name = "ExportLogDialog";
            ResumeLayout(false);
        }
    }
}
