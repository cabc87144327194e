/*
 * Lets a user pick up to two sort columns, each with a direction, for a history table and,
 * separately, for its detail table. Every change is reported through Commands. Each combobox holds
 * ComboBoxSortItem entries that pair a display name with an ascending and a descending sort id.
 * The combobox selection and its paired ascending radio button together yield one id string such
 * as "Name_DESC". Loading works the other way: DoLoadDataToControls pushes the four stored ids
 * from Cm6HistoryReportTableProperties into the comboboxes and radio buttons, then recomputes
 * which controls are enabled, and an empty string stands for "no sorting" throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// This user control allows users to specify the sorting of a cm6 history table.
    /// </summary>
    public class PropertiesSort : PropertiesControl
    {
        /// <summary>
        /// All sort items of the history table.
        /// </summary>
        private List<ComboBoxSortItem> m_AllSortItems;

        /// <summary>
        /// All sort items of the history detail table.
        /// </summary>
        private List<ComboBoxSortItem> m_AllDetailSortItems;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PropertiesSort()
        {
            // InitializeComponent must run first, because FillAllComboBoxes writes into the
            // comboboxes that it creates, and those fields are null until then.
            InitializeComponent();
            this.FillAllComboBoxes();
        }

        #region Help methods

        #region Selected sort id's

        /// <summary>
        /// Sort id of the selected '1 sorting' sort item.
        /// </summary>
        private string SelectedFirstSortId
        {
            get
            {
                // The combobox selection picks the column and the ascending radio button picks
                // which of its two ids is returned. A checked descending button is read simply as
                // "ascending not checked".
                return GetSelectedSortId(
                    this.comboBoxSortFirst, this.radioButtonSortFirstAscending.Checked);
            }
            set
            {
                // Setting searches both id columns of every item, so the value alone decides both
                // the combobox entry and which radio button is checked.
                SetSelectedSortId(this.comboBoxSortFirst,
                    this.radioButtonSortFirstAscending, this.radioButtonSortFirstDescending, value);
            }
        }

        /// <summary>
        /// Sort id of the selected '2 sorting' sort item.
        /// </summary>
        private string SelectedSecondSortId
        {
            get
            {
                return GetSelectedSortId(
                    this.comboBoxSortSecond, this.radioButtonSortSecondAscending.Checked);
            }
            set
            {
                SetSelectedSortId(this.comboBoxSortSecond,
                    this.radioButtonSortSecondAscending, this.radioButtonSortSecondDescending, value);
            }
        }

        /// <summary>
        /// Sort id of the selected '1 sorting' detail sort item.
        /// </summary>
        private string SelectedFirstDetailSortId
        {
            get
            {
                // The detail comboboxes hold only the Detail_ items, so a main-table id such as
                // "DateTime_ASC" passed here finds no match and the selection stays as it was.
                return GetSelectedSortId(
                    this.comboBoxDetailSortFirst, this.radioButtonDetailSortFirstAscending.Checked);
            }
            set
            {
                SetSelectedSortId(this.comboBoxDetailSortFirst,
                    this.radioButtonDetailSortFirstAscending, this.radioButtonDetailSortFirstDescending, value);
            }
        }

        /// <summary>
        /// Sort id of the selected '2 sorting' detail sort item.
        /// </summary>
        private string SelectedSecondDetailSortId
        {
            get
            {
                return GetSelectedSortId(
                    this.comboBoxDetailSortSecond, this.radioButtonDetailSortSecondAscending.Checked);
            }
            set
            {
                SetSelectedSortId(this.comboBoxDetailSortSecond,
                    this.radioButtonDetailSortSecondAscending, this.radioButtonDetailSortSecondDescending, value);
            }
        }

        /// <summary>
        /// Reads the sort id of the sort item selected in a combobox.
        /// </summary>
        /// <param name="combo">Combobox with the selected sort item.</param>
        /// <param name="ascending">Is the information ascended or desended.</param>
        /// <returns>The sort id of the selected sort item.</returns>
        private static string GetSelectedSortId(ComboBox combo, bool ascending)
        {
            // The "as" cast yields null both when nothing is selected and when the selected object
            // is of another type, and both cases are treated as no sorting.
            ComboBoxSortItem sortItem = combo.SelectedItem as ComboBoxSortItem;
            if (sortItem == null)
            {
                return "";
            }
            else
            {
                // The "no sorting" entry has empty ids in both directions, so it returns "" just
                // like an empty selection, and callers need to test only for "".
                return ascending ? sortItem.AscendingSortId : sortItem.DescendingSortId;
            }
        }

        /// <summary>
        /// Selects the sort item with the passed sort id in the combobox.
        /// </summary>
        /// <param name="combo">Combobox, which contains the sort item.</param>
        /// <param name="radioAscending">Radiobutton which should be set to ascending, if the  
        /// sort item is found.</param>
        /// <param name="radioDescending">Radiobutton which should be set to descending, if the  
        /// sort item is found.</param>
        /// <param name="sortId">Sort id  of the sort item which should be selected.</param>
        /// <returns>True, if the sort item with the sort id was found, otherwise false.</returns>
        private static bool SetSelectedSortId(ComboBox combo, 
            RadioButton radioAscending, RadioButton radioDescending, string sortId)
        {
            // Null is mapped to "" so that it matches the "no sorting" item at index 0, whose
            // ascending id is "", which selects that item with ascending checked.
            if (string.IsNullOrEmpty(sortId))
            {
                sortId = "";
            }
            // Example: "Operator_DESC" in the main-table list skips indexes 0 and 1, fails the
            // ascending test at index 2 and matches its descending id there, so index 2 is
            // selected and the descending button is checked.
            for (int i = 0; i < combo.Items.Count; i++)
            {
                ComboBoxSortItem sortItem = combo.Items[i] as ComboBoxSortItem;

                if (sortItem != null)
                {
                    // Ascending is tested first, so an item with equal ids in both directions,
                    // like the "no sorting" entry, ends with the ascending button checked.
                    if (sortItem.AscendingSortId == sortId)
                    {
                        // Setting SelectedIndex here and Checked below raises the same
                        // SelectedIndexChanged and CheckedChanged events that a user action would,
                        // so the handlers' Initializing and ChangeCommandTarget guard decides
                        // whether a command goes out.
                        combo.SelectedIndex = i;
                        // Both buttons of the pair are set explicitly, so after this call exactly
                        // one of them is checked, matching the id that was found.
                        radioAscending.Checked = true;
                        radioDescending.Checked = false;
                        return true;
                    }
                    if (sortItem.DescendingSortId == sortId)
                    {
                        combo.SelectedIndex = i;
                        radioAscending.Checked = false;
                        radioDescending.Checked = true;
                        return true;
                    }
                }
            }
            // No item matched, so the combobox and radio buttons keep whatever they showed before
            // and false is returned.
            return false;
        }

        #endregion

        #region Enable/disable sort comboboxes

        /// <summary>
        /// Enables or disables the sort comboboxes and corresponding options, 
        /// e.g. second sortinf if and only if a first sorting is selected.
        /// </summary>
        private void EnableDisableControls()
        {
            //'1 sort'
            bool isFirstSortEmpty = (this.SelectedFirstSortId == "");
            // Rule: the second level is usable only once a first level is chosen, and its
            // direction only once the second level is chosen too. Example: first "Name" and second
            // empty gives an enabled second combobox with disabled radio buttons.
            bool isSecondSortEmpty = (this.SelectedSecondSortId == "");
            // The first combobox is always enabled so that a sort can be started when nothing is
            // selected yet.
            this.comboBoxSortFirst.Enabled = true;
            this.radioButtonSortFirstDescending.Enabled = !isFirstSortEmpty;
            this.radioButtonSortFirstAscending.Enabled = !isFirstSortEmpty;
            // A second sort id that is already chosen is not cleared here when the first becomes
            // empty; it is only disabled.
            this.comboBoxSortSecond.Enabled = !isFirstSortEmpty;
            this.radioButtonSortSecondDescending.Enabled = !isFirstSortEmpty && !isSecondSortEmpty;
            this.radioButtonSortSecondAscending.Enabled = !isFirstSortEmpty && !isSecondSortEmpty;

            //'1 detail sort'
            bool isFirstDetailSortEmpty = (this.SelectedFirstDetailSortId == "");
            // The detail table applies the same rules, independently of the main table's
            // selections.
            bool isSecondDetailSortEmpty = (this.SelectedSecondDetailSortId == "");
            this.comboBoxDetailSortFirst.Enabled = true;
            this.radioButtonDetailSortFirstDescending.Enabled = !isFirstDetailSortEmpty;
            this.radioButtonDetailSortFirstAscending.Enabled = !isFirstDetailSortEmpty;
            this.comboBoxDetailSortSecond.Enabled = !isFirstDetailSortEmpty;
            this.radioButtonDetailSortSecondDescending.Enabled =
                !isFirstDetailSortEmpty && !isSecondDetailSortEmpty;
            this.radioButtonDetailSortSecondAscending.Enabled =
                !isFirstDetailSortEmpty && !isSecondDetailSortEmpty;
        }
        #endregion

        #region Fill comboboxes

        /// <summary>
        /// Fills the comboboxes with the axisparameter names.
        /// </summary>
        private void FillAllComboBoxes()
        {
            //'1 sort'
            m_AllSortItems = new List<ComboBoxSortItem>();

            // The resource string is split on commas and indexes 0 to 7 are read, so it needs at
            // least eight comma-separated names or an IndexOutOfRangeException is thrown. The
            // order of the names must match the ids added below.
            string[] sortFields = Resources.CM6_HISTORY_SORT_FIELDS.Split( new[] { ',' } );

            // Index 0 is the "no sorting" entry. Both its ids are empty, which GetSelectedSortId
            // and SetSelectedSortId rely on to map "" to this item.
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[0], "", ""));
            // Each ascending id is the column key plus "_ASC" and each descending id is the same
            // key plus "_DESC". These strings are what go into the commands and the stored
            // properties.
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[1], "DateTime_ASC", "DateTime_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[2], "Operator_ASC", "Operator_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[3], "Operation_ASC", "Operation_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[4], "Name_ASC", "Name_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[5], "Path_ASC", "Path_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[6], "Version_ASC", "Version_DESC"));
            m_AllSortItems.Add(new ComboBoxSortItem(sortFields[7], "Comment_ASC", "Comment_DESC"));

            //'1 detail sort'
            m_AllDetailSortItems = new List<ComboBoxSortItem>();

            // The same scheme is used for the detail table, with names read from indexes 0 to 6
            // and ids prefixed with "Detail_".
            sortFields = Resources.CM6_HISTORY_DETAIL_SORT_FIELDS.Split(new[] { ',' });

            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[0], "", ""));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[1], "Detail_Number_ASC", "Detail_Number_DESC"));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[2], "Detail_Object_ASC", "Detail_Object_DESC"));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[3], "Detail_Column_ASC", "Detail_Column_DESC"));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[4], "Detail_Old_Value_ASC", "Detail_Old_Value_DESC"));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[5], "Detail_New_Value_ASC", "Detail_New_Value_DESC"));
            m_AllDetailSortItems.Add(new ComboBoxSortItem(sortFields[6], "Detail_Comment_ASC", "Detail_Comment_DESC"));

            //Fill comboboxes
            comboBoxSortFirst.Items.Clear();
            // Clearing first keeps a repeated call from adding the items twice.
            comboBoxSortSecond.Items.Clear();
            foreach (ComboBoxSortItem sortItem in m_AllSortItems)
            {
                // The same item objects are added to both comboboxes of a pair. ComboBox renders
                // them through ToString, which returns DisplayName.
                comboBoxSortFirst.Items.Add(sortItem);
                comboBoxSortSecond.Items.Add(sortItem);
            }

            comboBoxDetailSortFirst.Items.Clear();
            comboBoxDetailSortSecond.Items.Clear();
            foreach (ComboBoxSortItem sortItem in m_AllDetailSortItems)
            {
                comboBoxDetailSortFirst.Items.Add(sortItem);
                comboBoxDetailSortSecond.Items.Add(sortItem);
            }

        }
        #endregion

        #endregion Help methods

        #region Transfer model and properties

        /// <summary>
        /// Loads the property and updates the controls' items.
        /// </summary>
        /// <param name="props">The properties to be displayed in controls.</param>
        internal override void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
        {
            // The base runs first, and the selections below are applied only when there are
            // properties to read.
            base.DoLoadDataToControls(props);
            // With null properties, the controls keep their current selections and enabled state.
            if (props != null)
            {
                // Each setter selects the matching item and radio button, while an id that is not
                // in the list leaves that pair unchanged.
                this.SelectedFirstSortId = props.FirstSortColumn;
                this.SelectedSecondSortId = props.SecondSortColumn;
                this.SelectedFirstDetailSortId = props.FirstDetailSortColumn;
                this.SelectedSecondDetailSortId = props.SecondDetailSortColumn;
                // This runs after all four setters because the enabled states are computed from
                // the selections those setters just made.
                EnableDisableControls();
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Status for a valid cm6 history table properties.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStatusChanged(StatusChangedEventArgs e)
        {
            base.OnStatusChanged(e);

            // Only status changes with this id cause the controls to be reloaded; other ids are
            // handled by the base alone.
            if (e.StatusId == "Cm6HistoryTableProperties")
            {
                LoadDataToControls();
            }
        }


        /// <summary>
        /// Event handler for the sort orde of the first sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonSortFirstAscending_CheckedChanged(object sender, EventArgs e)
        {
            // No command is sent while Initializing is true or while there is no
            // ChangeCommandTarget.
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            // The full id of the current selection is sent, so a direction change sends, for
            // example, "Version_DESC" rather than a separate direction flag.
            this.Commands.ChangeFirstSortOrder(this.SelectedFirstSortId);
        }


        /// <summary>
        /// Event handler for the sort orde of the second sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonSortSecondAscending_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            this.Commands.ChangeSecondSortOrder(this.SelectedSecondSortId);
        }


        /// <summary>
        /// Event handler for the sort orde of the first detail sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonDetailSortFirstAscending_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            this.Commands.ChangeFirstDetailSortOrder(this.SelectedFirstDetailSortId);
        }


        /// <summary>
        /// Event handler for the sort orde of the second detail sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonDetailSortSecondAscending_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            this.Commands.ChangeSecondDetailSortOrder(this.SelectedSecondDetailSortId);
        }


        /// <summary>
        /// Event handler for the name of the first sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxSortFirst_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            // Picking a new column sends the same command as a direction change, using the id for
            // whichever direction is currently checked. Enabled states are not recomputed here;
            // they change only when DoLoadDataToControls runs again.
            this.Commands.ChangeFirstSortOrder(this.SelectedFirstSortId);
        }


        /// <summary>
        /// Event handler for the name of the second sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxSortSecond_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            this.Commands.ChangeSecondSortOrder(this.SelectedSecondSortId);
        }


        /// <summary>
        /// Event handler for the name of the first detail sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxDetailSortFirst_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            // Choosing the first entry sends "", the empty id that marks no sorting for this
            // level.
            this.Commands.ChangeFirstDetailSortOrder(this.SelectedFirstDetailSortId);
        }


        /// <summary>
        /// Event handler for the name of the second detail sort changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxDetailSortSecond_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Initializing || this.ChangeCommandTarget == null)
            {
                return;
            }
            this.Commands.ChangeSecondDetailSortOrder(this.SelectedSecondDetailSortId);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Label label2;
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox comboBoxSortSecond;
        private ComboBox comboBoxSortFirst;
        private Label label3;
        private GroupBox groupBox2;
        private ComboBox comboBoxDetailSortSecond;
        private ComboBox comboBoxDetailSortFirst;
        private Label label4;
        private Label label5;
        /// <summary>
        /// Only the ascending button of each pair has a CheckedChanged handler. Because both
        /// buttons share a panel, choosing descending unchecks ascending, and that change is what
        /// triggers the command.
        /// </summary>
        private RadioButton radioButtonSortSecondDescending;
        private RadioButton radioButtonSortSecondAscending;
        private RadioButton radioButtonSortFirstDescending;
        private RadioButton radioButtonSortFirstAscending;
        private RadioButton radioButtonDetailSortSecondDescending;
        private RadioButton radioButtonDetailSortSecondAscending;
        private RadioButton radioButtonDetailSortFirstDescending;
        private RadioButton radioButtonDetailSortFirstAscending;
        private Panel panelSortFirstDirection;
        private Panel panelSortSecondDirection;
        private Panel panelDetailSortFirstDirection;
        private Panel panelDetailSortSecondDirection;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here, and base.Dispose then releases the
            // control and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PropertiesSort));
            this.label2 = new Label();
            this.groupBox1 = new GroupBox();
            this.panelSortFirstDirection = new Panel();
            this.radioButtonSortFirstDescending = new RadioButton();
            this.radioButtonSortFirstAscending = new RadioButton();
            this.panelSortSecondDirection = new Panel();
            this.radioButtonSortSecondDescending = new RadioButton();
            this.radioButtonSortSecondAscending = new RadioButton();
            this.comboBoxSortSecond = new ComboBox();
            this.comboBoxSortFirst = new ComboBox();
            this.label3 = new Label();
            this.label1 = new Label();
            this.groupBox2 = new GroupBox();
            this.panelDetailSortFirstDirection = new Panel();
            this.radioButtonDetailSortFirstDescending = new RadioButton();
            this.radioButtonDetailSortFirstAscending = new RadioButton();
            this.comboBoxDetailSortSecond = new ComboBox();
            this.panelDetailSortSecondDirection = new Panel();
            this.radioButtonDetailSortSecondDescending = new RadioButton();
            this.radioButtonDetailSortSecondAscending = new RadioButton();
            this.comboBoxDetailSortFirst = new ComboBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.groupBox1.SuspendLayout();
            this.panelSortFirstDirection.SuspendLayout();
            this.panelSortSecondDirection.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panelDetailSortFirstDirection.SuspendLayout();
            this.panelDetailSortSecondDirection.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.panelSortFirstDirection);
            this.groupBox1.Controls.Add(this.panelSortSecondDirection);
            this.groupBox1.Controls.Add(this.comboBoxSortSecond);
            this.groupBox1.Controls.Add(this.comboBoxSortFirst);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelSortFirstDirection
            // 
            resources.ApplyResources(this.panelSortFirstDirection, "panelSortFirstDirection");
            this.panelSortFirstDirection.Controls.Add(this.radioButtonSortFirstDescending);
            this.panelSortFirstDirection.Controls.Add(this.radioButtonSortFirstAscending);
            this.panelSortFirstDirection.Name = "panelSortFirstDirection";
            // 
            // radioButtonSortFirstDescending
            // 
            resources.ApplyResources(this.radioButtonSortFirstDescending, "radioButtonSortFirstDescending");
            this.radioButtonSortFirstDescending.Name = "radioButtonSortFirstDescending";
            this.radioButtonSortFirstDescending.TabStop = true;
            this.radioButtonSortFirstDescending.UseVisualStyleBackColor = true;
            // 
            // radioButtonSortFirstAscending
            // 
            resources.ApplyResources(this.radioButtonSortFirstAscending, "radioButtonSortFirstAscending");
            this.radioButtonSortFirstAscending.Name = "radioButtonSortFirstAscending";
            this.radioButtonSortFirstAscending.TabStop = true;
            this.radioButtonSortFirstAscending.UseVisualStyleBackColor = true;
            this.radioButtonSortFirstAscending.CheckedChanged += new EventHandler(this.radioButtonSortFirstAscending_CheckedChanged);
            // 
            // panelSortSecondDirection
            // 
            resources.ApplyResources(this.panelSortSecondDirection, "panelSortSecondDirection");
            this.panelSortSecondDirection.Controls.Add(this.radioButtonSortSecondDescending);
            this.panelSortSecondDirection.Controls.Add(this.radioButtonSortSecondAscending);
            this.panelSortSecondDirection.Name = "panelSortSecondDirection";
            // 
            // radioButtonSortSecondDescending
            // 
            resources.ApplyResources(this.radioButtonSortSecondDescending, "radioButtonSortSecondDescending");
            this.radioButtonSortSecondDescending.Name = "radioButtonSortSecondDescending";
            this.radioButtonSortSecondDescending.TabStop = true;
            this.radioButtonSortSecondDescending.UseVisualStyleBackColor = true;
            // 
            // radioButtonSortSecondAscending
            // 
            resources.ApplyResources(this.radioButtonSortSecondAscending, "radioButtonSortSecondAscending");
            this.radioButtonSortSecondAscending.Name = "radioButtonSortSecondAscending";
            this.radioButtonSortSecondAscending.TabStop = true;
            this.radioButtonSortSecondAscending.UseVisualStyleBackColor = true;
            this.radioButtonSortSecondAscending.CheckedChanged += new EventHandler(this.radioButtonSortSecondAscending_CheckedChanged);
            // 
            // comboBoxSortSecond
            // 
            resources.ApplyResources(this.comboBoxSortSecond, "comboBoxSortSecond");
            this.comboBoxSortSecond.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSortSecond.FormattingEnabled = true;
            this.comboBoxSortSecond.Name = "comboBoxSortSecond";
            this.comboBoxSortSecond.SelectedIndexChanged += new EventHandler(this.comboBoxSortSecond_SelectedIndexChanged);
            // 
            // comboBoxSortFirst
            // 
            resources.ApplyResources(this.comboBoxSortFirst, "comboBoxSortFirst");
            this.comboBoxSortFirst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSortFirst.FormattingEnabled = true;
            this.comboBoxSortFirst.Name = "comboBoxSortFirst";
            this.comboBoxSortFirst.SelectedIndexChanged += new EventHandler(this.comboBoxSortFirst_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.panelDetailSortFirstDirection);
            this.groupBox2.Controls.Add(this.comboBoxDetailSortSecond);
            this.groupBox2.Controls.Add(this.panelDetailSortSecondDirection);
            this.groupBox2.Controls.Add(this.comboBoxDetailSortFirst);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // panelDetailSortFirstDirection
            // 
            resources.ApplyResources(this.panelDetailSortFirstDirection, "panelDetailSortFirstDirection");
            this.panelDetailSortFirstDirection.Controls.Add(this.radioButtonDetailSortFirstDescending);
            this.panelDetailSortFirstDirection.Controls.Add(this.radioButtonDetailSortFirstAscending);
            this.panelDetailSortFirstDirection.Name = "panelDetailSortFirstDirection";
            // 
            // radioButtonDetailSortFirstDescending
            // 
            resources.ApplyResources(this.radioButtonDetailSortFirstDescending, "radioButtonDetailSortFirstDescending");
            this.radioButtonDetailSortFirstDescending.Name = "radioButtonDetailSortFirstDescending";
            this.radioButtonDetailSortFirstDescending.TabStop = true;
            this.radioButtonDetailSortFirstDescending.UseVisualStyleBackColor = true;
            // 
            // radioButtonDetailSortFirstAscending
            // 
            resources.ApplyResources(this.radioButtonDetailSortFirstAscending, "radioButtonDetailSortFirstAscending");
            this.radioButtonDetailSortFirstAscending.Name = "radioButtonDetailSortFirstAscending";
            this.radioButtonDetailSortFirstAscending.TabStop = true;
            this.radioButtonDetailSortFirstAscending.UseVisualStyleBackColor = true;
            this.radioButtonDetailSortFirstAscending.CheckedChanged += new EventHandler(this.radioButtonDetailSortFirstAscending_CheckedChanged);
            // 
            // comboBoxDetailSortSecond
            // 
            resources.ApplyResources(this.comboBoxDetailSortSecond, "comboBoxDetailSortSecond");
            this.comboBoxDetailSortSecond.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDetailSortSecond.FormattingEnabled = true;
            this.comboBoxDetailSortSecond.Name = "comboBoxDetailSortSecond";
            this.comboBoxDetailSortSecond.SelectedIndexChanged += new EventHandler(this.comboBoxDetailSortSecond_SelectedIndexChanged);
            // 
            // panelDetailSortSecondDirection
            // 
            resources.ApplyResources(this.panelDetailSortSecondDirection, "panelDetailSortSecondDirection");
            this.panelDetailSortSecondDirection.Controls.Add(this.radioButtonDetailSortSecondDescending);
            this.panelDetailSortSecondDirection.Controls.Add(this.radioButtonDetailSortSecondAscending);
            this.panelDetailSortSecondDirection.Name = "panelDetailSortSecondDirection";
            // 
            // radioButtonDetailSortSecondDescending
            // 
            resources.ApplyResources(this.radioButtonDetailSortSecondDescending, "radioButtonDetailSortSecondDescending");
            this.radioButtonDetailSortSecondDescending.Name = "radioButtonDetailSortSecondDescending";
            this.radioButtonDetailSortSecondDescending.TabStop = true;
            this.radioButtonDetailSortSecondDescending.UseVisualStyleBackColor = true;
            // 
            // radioButtonDetailSortSecondAscending
            // 
            resources.ApplyResources(this.radioButtonDetailSortSecondAscending, "radioButtonDetailSortSecondAscending");
            this.radioButtonDetailSortSecondAscending.Name = "radioButtonDetailSortSecondAscending";
            this.radioButtonDetailSortSecondAscending.TabStop = true;
            this.radioButtonDetailSortSecondAscending.UseVisualStyleBackColor = true;
            this.radioButtonDetailSortSecondAscending.CheckedChanged += new EventHandler(this.radioButtonDetailSortSecondAscending_CheckedChanged);
            // 
            // comboBoxDetailSortFirst
            // 
            resources.ApplyResources(this.comboBoxDetailSortFirst, "comboBoxDetailSortFirst");
            this.comboBoxDetailSortFirst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDetailSortFirst.FormattingEnabled = true;
            this.comboBoxDetailSortFirst.Name = "comboBoxDetailSortFirst";
            this.comboBoxDetailSortFirst.SelectedIndexChanged += new EventHandler(this.comboBoxDetailSortFirst_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // PropertiesSort
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Name = "PropertiesSort";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelSortFirstDirection.ResumeLayout(false);
            this.panelSortFirstDirection.PerformLayout();
            this.panelSortSecondDirection.ResumeLayout(false);
            this.panelSortSecondDirection.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panelDetailSortFirstDirection.ResumeLayout(false);
            this.panelDetailSortFirstDirection.PerformLayout();
            this.panelDetailSortSecondDirection.ResumeLayout(false);
            this.panelDetailSortSecondDirection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Private structures

        /// <summary>
        /// Represents a sort item in the combobox for sort fields.
        /// </summary>
        private class ComboBoxSortItem
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public ComboBoxSortItem()
            {
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="displayName">The display name of the sort item.</param>
            /// <param name="sortIdAscending">The id of the sort colummn for ascending sort.</param>
            /// <param name="sortIdDescending">The id of the sort colummn for descending sort.</param>
            public ComboBoxSortItem(string displayName, string sortIdAscending, string sortIdDescending)
            {
                // No checks are made on the arguments, and empty ids mark the "no sorting" entry.
                this.AscendingSortId = sortIdAscending;
                this.DescendingSortId = sortIdDescending;
                this.DisplayName = displayName;
            }

            /// <summary>
            /// The display name of the combobox sort item.
            /// </summary>
            public string DisplayName
            {
                get;
                set;
            }

            /// <summary>
            /// The id of the sort colummn for ascending sort.
            /// </summary>
            public string AscendingSortId
            {
                // This is the value returned to the commands and stored in the properties when the
                // ascending button is checked.
                get;
                set;
            }

            /// <summary>
            /// The id of the sort colummn descending sort.
            /// </summary>
            public string DescendingSortId
            {
                get;
                set;
            }

            /// <summary>
            /// Info whether this sort item is the item representing the selection of no sorting.
            /// </summary>
            public bool IsSortIdNone
            {
                get
                {
                    // An item counts as "no sorting" when its ascending id is null or empty, and
                    // the descending id is not consulted.
                    return string.IsNullOrEmpty(this.AscendingSortId) || this.AscendingSortId == "";
                }
            }

            /// <summary>
            /// The string, which should be displayed in the sort combobox.
            /// </summary>
            /// <returns>This instances display name.</returns>
            public override string ToString()
            {
                // ComboBox calls ToString to render each entry, so this decides the visible text
                // in both comboboxes of a pair.
                return DisplayName;
            }
        }
        #endregion
    }
}
