/*
 * Shows a batch print log as a list view whose rows are grouped either by injection or by report
 * sheet. The constructor registers the sheet icon and the two grouping choices on the base dialog
 * and selects injection grouping. AddToList then places each sheet log entry into the matching
 * group with its icon and text, and passes any other entry to the base dialog. Unlike the export
 * log, rows here are never merged or removed and carry no Tag.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;

using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class PrintLogDialog : ReportLogDialog
    {
        /// <summary>
        /// Registered in the constructor and used as the row icon for successful sheets when
        /// grouping by injection.
        /// </summary>
        private const string ImageKey_Sheet     = "{Sheet}";

        /// <summary>
        /// Compared by reference in AddToList to decide which layout applies.
        /// </summary>
        private ReportLogDialog.GroupItem m_GroupByInjection;
        private ReportLogDialog.GroupItem m_GroupBySheet;

        private PrintLogDialog()
        {
        }

        public PrintLogDialog(PrintLog printLog) 
            : base(printLog)
        {
            this.Text = Resources.BatchPrintLogDialogTitle;

            ImageList.Images.Add(ImageKey_Sheet,    Resources.Sheet_16x16);

            m_GroupByInjection = new GroupItem(Resources.BatchResultLogCombo_GroupByInjections);
            m_GroupBySheet = new GroupItem(Resources.BatchResultLogCombo_GroupBySheets);

            AddToGroupByComboBox(m_GroupByInjection);
            AddToGroupByComboBox(m_GroupBySheet);

            SelectGroup(m_GroupByInjection);
        }
        
        /// <summary>
        /// When grouping by injection, a successful entry shows the sheet icon; when grouping by
        /// sheet, it shows its injection's icon, so the icon carries what the grouping does not.
        /// Failed entries show their log item type icon in both layouts.
        /// </summary>
        protected override void AddToList(LogItem logItem, GroupItem groupItem)
        {
            SheetLogItem sheetLogItem = logItem as SheetLogItem;

            if (sheetLogItem == null)
            {
                base.AddToList(logItem, groupItem);
                return;
            }

            if (groupItem == m_GroupByInjection)
            {
                ListViewGroup group = base.GetOrCreateAndAddListViewGroup(sheetLogItem.Injection);
                if (group == null)
                {
                    group = DefaultListViewGroup;
                }

                String imageKey;

                if (sheetLogItem.ReportSucceeded)
                {
                    imageKey = ImageKey_Sheet;
                }
                else
                {
                    imageKey = GetImageKey(logItem.LogItemType);
                }

                ListView.Items.Add(new ListViewItem(sheetLogItem.ToString(SheetLogItem.OutputFormat.GroupByInjections), imageKey, group));
            }
            else if (groupItem == m_GroupBySheet)
            {
                ListViewGroup group = GetOrCreateAndAddListViewGroup(sheetLogItem.SheetName);
                if (group == null)
                {
                    group = DefaultListViewGroup;
                }

                String imageKey;

                if (sheetLogItem.ReportSucceeded)
                {
                    imageKey = GetImageKey(sheetLogItem.Injection);
                }
                else
                {
                    imageKey = GetImageKey(logItem.LogItemType);
                }

                ListView.Items.Add(new ListViewItem(sheetLogItem.ToString(SheetLogItem.OutputFormat.GroupBySheets), imageKey, group));
            }
        }

        /// <summary>
        /// Sheet groups are matched by a case-sensitive ordinal comparison against the tagged sheet
        /// name, so "Summary" and "summary" get separate groups. A new group's header is the
        /// resource pattern formatted with the sheet name in the current culture.
        /// </summary>
        private ListViewGroup GetOrCreateAndAddListViewGroup(String sheetName)
        {
            foreach (ListViewGroup group in ListView.Groups)
            {
                if (String.Compare(group.Tag as String, sheetName, StringComparison.Ordinal) == 0)
                {
                    return group;
                }
            }

            ListViewGroup groupToAdd = new ListViewGroup(String.Format(CultureInfo.CurrentCulture, Resources.BatchReportLog_SheetGroup, sheetName));
            groupToAdd.Tag = sheetName;

            ListView.Groups.Add(groupToAdd);

            return groupToAdd;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintLogDialog));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            Name = "PrintLogDialog";
            ResumeLayout(false);
        }
    }
}
