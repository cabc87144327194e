/*
 * Shows a query's preferred data presentation layout, preferred report definition and preferred
 * channel in three combo boxes, and writes back whichever values the user changed. The constructor
 * fills the combos from the query's own layouts and report definitions, the given channel list,
 * and the current preferred values. A preferred name that converts to an absolute URI is shown in
 * unescaped form. The two browse handlers put a picked object into the matching combo. NeedsSaving
 * and Save compare each combo's text with the query using that same conversion, and Save
 * re-converts the text before storing it. With the parameterless constructor Query stays null, so
 * nothing counts as changed and Save does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public partial class QueryProperties : UserControl, ISavableControl
    {
        #region properties
        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>The query.</value>
        [System.ComponentModel.Browsable(false)]
        public IInjectionQueryDataItem Query { get; private set; }

        /// <summary>
        /// Turns the stored name into what the constructor displayed before comparing, so an
        /// unedited value is not reported as changed. A name that converts to an absolute URI is
        /// compared in its unescaped form, so an escaped %20 in the stored name matches the space
        /// shown in the combo. Any other name is compared as is. The comparison uses the current
        /// culture and is case-sensitive.
        /// </summary>
        private bool IsPreferredDataPresentationLayoutNameChanged
        {
            get
            {
                if (Query != null)
                {
                    string textBoxPath;
                    Uri uri = UriHelper.ConvertToUri(Query.PreferredDataPresentationLayoutName, UriKind.Absolute);
                    if (uri != null)
                    {
                        textBoxPath = Uri.UnescapeDataString(uri.AbsoluteUri);
                    }
                    else
                    {
                        textBoxPath = Query.PreferredDataPresentationLayoutName;
                    }
                    return !string.Equals(textBoxPath, m_DataFrameLayout.Text, StringComparison.CurrentCulture);
                }
                return false;
            }
        }

        /// <summary>
        /// Same comparison as the layout check, but between the stored report definition name and
        /// the report definition combo's text.
        /// </summary>
        private bool IsPreferredReportDefinitionNameChanged
        {
            get
            {
                if (Query != null)
                {
                    string textBoxPath;
                    Uri uri = UriHelper.ConvertToUri(Query.PreferredReportDefinitionName, UriKind.Absolute);
                    if (uri != null)
                    {
                        textBoxPath = Uri.UnescapeDataString(uri.AbsoluteUri);
                    }
                    else
                    {
                        textBoxPath = Query.PreferredReportDefinitionName;
                    }
                    return !string.Equals(textBoxPath, m_ReportDefinition.Text, StringComparison.CurrentCulture);
                }
                return false;
            }
        }

        /// <summary>
        /// The channel combo's first item is treated as a "default" entry rather than a real
        /// channel. Text matching it, ignoring case, maps to an empty string, and any other text is
        /// returned unchanged. With no items at all, the typed text is returned.
        /// </summary>
        private string SelectedPreferredChannel
        {
            get
            {
                if(m_ChannelComboBox.Items.Count > 0 &&
                   string.Equals(m_ChannelComboBox.Text, m_ChannelComboBox.Items[0].ToString(), StringComparison.CurrentCultureIgnoreCase)) // check "default" fake item
                {
                    return string.Empty;
                }

                return m_ChannelComboBox.Text;
            }
        }

        private bool IsPreferredChannelChanged
        {
            get
            {
                // The default entry has already been mapped to an empty string before this
                // case-sensitive comparison with the stored channel.
                return Query != null && !string.Equals(Query.PreferredChannel, SelectedPreferredChannel, StringComparison.CurrentCulture);
            }
        }
		#endregion // properties

		#region ctor
		/// <summary>
		/// Designer constructor: Query is left null, so the combos stay empty and the change checks
		/// all return false.
		/// </summary>
		public QueryProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page for one query and an optional list of channel names; a null query throws
        /// ArgumentNullException.
        /// </summary>
        public QueryProperties(IInjectionQueryDataItem query, IEnumerable<string> channels)
            : this()
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            // Hold the DataItem for when the grid is bound
            this.Query = query;
            // The embedded general-properties control edits the same query object.
            this.m_GeneralProperties.DataItem = query;
            if (query.DataPresentationLayouts.Count > 0)
            {
                m_DataFrameLayout.Items.AddRange(query.DataPresentationLayouts.Select((IDataPresentationLayout item) => item.Name).ToArray());
            }
            // A URI-form preferred layout is not one of the query's own layout names, so its
            // unescaped text is added as an extra item before it is selected.
            Uri uri = UriHelper.ConvertToUri(query.PreferredDataPresentationLayoutName, UriKind.Absolute);
            if (uri != null)
            {
                string s = Uri.UnescapeDataString(uri.AbsoluteUri);
                m_DataFrameLayout.Items.Add(s);
                m_DataFrameLayout.Text = s;
            }
            else
            {
                m_DataFrameLayout.Text = query.PreferredDataPresentationLayoutName;
            }

            if (query.ReportDefinitions.Count > 0)
            {
                m_ReportDefinition.Items.AddRange(query.ReportDefinitions.Select((IReportDefinition item) => item.Name).ToArray());
            }
            // Same handling as for the layout: a URI-form report definition is unescaped and added
            // as an extra item.
            Uri uri2 = UriHelper.ConvertToUri(query.PreferredReportDefinitionName, UriKind.Absolute);
            if (uri2 != null)
            {
                string s = Uri.UnescapeDataString(uri2.AbsoluteUri);
                m_ReportDefinition.Items.Add(s);
                m_ReportDefinition.Text = s;
            }
            else
            {
                m_ReportDefinition.Text = query.PreferredReportDefinitionName;
            }

            // A null channel list is allowed; the combo then has no items and no default entry.
            if(channels != null)
            {
                m_ChannelComboBox.Items.AddRange(channels.ToArray());
            }

            // With no stored channel, the first item is shown; SelectedPreferredChannel maps that
            // item back to an empty string.
            if (!string.IsNullOrEmpty(Query.PreferredChannel))
            {
                m_ChannelComboBox.Text = Query.PreferredChannel;
            }
            else if (m_ChannelComboBox.Items.Count > 0)
            {
                m_ChannelComboBox.Text = m_ChannelComboBox.Items[0].ToString();
            }
        }
        #endregion // ctor


        #region ISavableControl Members

        /// <summary>
        /// Saves the properties shown in this control. This function is called when the use clicks the "OK" or "Apply"
        /// button in the dialog that shows this control.
        /// </summary>
        public void Save()
        {
            // Each value is written only when it differs from the query, so untouched fields are
            // not rewritten. Text that converts to an absolute URI is stored as its AbsoluteUri,
            // reversing the unescaping done for display; other text is stored verbatim.
            if (IsPreferredDataPresentationLayoutNameChanged)
            {
                Uri uri = UriHelper.ConvertToUri(m_DataFrameLayout.Text, UriKind.Absolute);
                if (uri != null)
                {
                    Query.PreferredDataPresentationLayoutName = uri.AbsoluteUri;
                }
                else
                {
                    Query.PreferredDataPresentationLayoutName = this.m_DataFrameLayout.Text;
                }
            }
            if (IsPreferredReportDefinitionNameChanged)
            {
                Uri uri = UriHelper.ConvertToUri(this.m_ReportDefinition.Text, UriKind.Absolute);
                if (uri != null)
                {
                    Query.PreferredReportDefinitionName = uri.AbsoluteUri;
                }
                else
                {
                    Query.PreferredReportDefinitionName = this.m_ReportDefinition.Text;
                }
            }
            // Picking the default entry stores an empty string as the preferred channel.
            if (IsPreferredChannelChanged)
            {
                this.Query.PreferredChannel = SelectedPreferredChannel;
            }
        }

        /// <summary>
        /// Gets a value indicating whether properties in this control need saving.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool NeedsSaving
        {
            get
            {
                // Uses the same three checks that Save uses, so Save writes something exactly when
                // this is true.
                bool needsSaving = IsPreferredDataPresentationLayoutNameChanged || IsPreferredReportDefinitionNameChanged ||
                                    IsPreferredChannelChanged;
                return needsSaving;
            }
        }

        /// <summary>
        /// Gets the lists of id values of privileges and privileged actions that the current user needs to have to be
        /// able to save changes done in this control.
        /// </summary>
        /// <param name="privilegeIds">The list of privileges whose id values are needed to save changes.</param>
        /// <param name="privilegedActionIds">The list of privileged actions whose id values are needed to save changes.</param>
        [System.ComponentModel.Browsable(false)]
        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            // Both lists are returned empty, so no privilege is required to save this page.
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();
        }
        #endregion

        /// <summary>
        /// Selects an object as ReportDefinition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnReportTemplateBrowseButtonClick(object sender, System.EventArgs e)
        {
            // Opens a picker limited to report definitions and puts the chosen object into the
            // report definition combo. The picker starts at the combo's current URI, or at the
            // query's own URL when the text is a plain name.
            using (ObjectPickerDialog dialog = new ObjectPickerDialog())
            {
                // Set the intial item
                Uri uri = UriHelper.ConvertToUri(this.m_ReportDefinition.Text, UriKind.Absolute);
                if(uri == null)
                    uri = (Query as IDataItem).Url;
                dialog.InitialUrl = uri;

                // Override the default pick object text.
                dialog.PickButtonText = Mivotor.Chromeleon.CommonControls.Properties.Resources.PickButtonText_SelectExternalObject;

                // Filter on ReportDefinitions.
                dialog.AddFilter(Mivotor.Chromeleon.Data.Common.ItemTypeId.ReportDefinition);

                // Show the object picker
                if (dialog.ShowDialog(this) != DialogResult.OK || !dialog.SelectedUrls.Any())
                {
                    // A cancelled dialog or an empty selection leaves the combo text unchanged.
                    return;
                }

                // Take the first one since it is single select.
                var selectedUrl = dialog.SelectedUrls[0];

                // An object that is a child of the query is shown by its item name. Any other
                // object is added and shown as its unescaped URL, which Save later stores as an
                // absolute URI.
                if (Query.Children.Any((IDataItem c) => { return c.Url.Equals(selectedUrl); }))
                    this.m_ReportDefinition.Text = selectedUrl.ItemName();
                else
                {
                    string s = Uri.UnescapeDataString(selectedUrl.AbsoluteUri);
                    this.m_ReportDefinition.Items.Add(s);
                    this.m_ReportDefinition.Text = s;
                }
            }
        }

        /// <summary>
        /// Selects an object as View Settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnViewSettingsBrowseButtonClick(object sender, System.EventArgs e)
        {
            // Works the same way as the report definition picker, but filters on data presentation
            // layouts and fills the layout combo.
            using (ObjectPickerDialog dialog = new ObjectPickerDialog())
            {
                // Set the intial item
                Uri uri = UriHelper.ConvertToUri(this.m_DataFrameLayout.Text, UriKind.Absolute);
                if (uri == null)
                    uri = (Query as IDataItem).Url;
                dialog.InitialUrl = uri;

                // Override the default pick object text.
                dialog.PickButtonText = Mivotor.Chromeleon.CommonControls.Properties.Resources.PickButtonText_SelectExternalObject;

                // Filter on DataPresentationLayouts.
                dialog.AddFilter(Mivotor.Chromeleon.Data.Common.ItemTypeId.DataPresentationLayout);

                // Show the object picker
                if (dialog.ShowDialog(this) != DialogResult.OK || !dialog.SelectedUrls.Any())
                {
                    return;
                }

                // Take the first one since it is single select.
                var selectedUrl = dialog.SelectedUrls[0];
                // Children of the query are shown by item name; any other object is added as its
                // unescaped URL.
                if (Query.Children.Any((IDataItem c) => { return c.Url.Equals(selectedUrl); }))
                    this.m_DataFrameLayout.Text = selectedUrl.ItemName();
                else
                {
                    string s = Uri.UnescapeDataString(selectedUrl.AbsoluteUri);
                    this.m_DataFrameLayout.Items.Add(s);
                    this.m_DataFrameLayout.Text = s;
                }
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Disposes the designer's component container before the base control cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // call base class dispose method
            base.Dispose(disposing);
        }

        #endregion
    }
}
namespace Mivotor.Chromeleon.CommonControls.ObjectProperties {
    partial class QueryProperties {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.CommonControls.ObjectProperties.QueryProperties));
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_ButtonSelectReportTemplate = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonSelectViewSettings = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ChannelComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_DataFrameLayout = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ReportDefinition = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.m_GeneralProperties = new Mivotor.Chromeleon.CommonControls.ObjectProperties.GeneralProperties();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).BeginInit();
            this.gradientPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataFrameLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportDefinition)).BeginInit();
            this.SuspendLayout();
            // 
            // gradientPanel1
            // 
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel1.Controls.Add(this.groupBox1);
            this.gradientPanel1.Controls.Add(this.m_GeneralProperties);
            this.gradientPanel1.Name = "gradientPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.m_ButtonSelectReportTemplate);
            this.groupBox1.Controls.Add(this.m_ButtonSelectViewSettings);
            this.groupBox1.Controls.Add(this.m_ChannelComboBox);
            this.groupBox1.Controls.Add(this.m_DataFrameLayout);
            this.groupBox1.Controls.Add(this.m_ReportDefinition);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_ButtonSelectReportTemplate
            // 
            resources.ApplyResources(this.m_ButtonSelectReportTemplate, "m_ButtonSelectReportTemplate");
            this.m_ButtonSelectReportTemplate.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.ThemesOffice2007;
            this.m_ButtonSelectReportTemplate.Name = "m_ButtonSelectReportTemplate";
            this.m_ButtonSelectReportTemplate.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonSelectReportTemplate.UseVisualStyle = true;
            this.m_ButtonSelectReportTemplate.Click += new System.EventHandler(this.OnReportTemplateBrowseButtonClick);
            // 
            // m_ButtonSelectViewSettings
            // 
            resources.ApplyResources(this.m_ButtonSelectViewSettings, "m_ButtonSelectViewSettings");
            this.m_ButtonSelectViewSettings.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.ThemesOffice2007;
            this.m_ButtonSelectViewSettings.Name = "m_ButtonSelectViewSettings";
            this.m_ButtonSelectViewSettings.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonSelectViewSettings.UseVisualStyle = true;
            this.m_ButtonSelectViewSettings.Click += new System.EventHandler(this.OnViewSettingsBrowseButtonClick);
            // 
            // m_ChannelComboBox
            // 
            resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
            this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ChannelComboBox.Name = "m_ChannelComboBox";
            this.m_ChannelComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            // 
            // m_DataFrameLayout
            // 
            this.m_DataFrameLayout.AllowNewText = false;
            resources.ApplyResources(this.m_DataFrameLayout, "m_DataFrameLayout");
            this.m_DataFrameLayout.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_DataFrameLayout.Name = "m_DataFrameLayout";
            this.m_DataFrameLayout.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_DataFrameLayout.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            // 
            // m_ReportDefinition
            // 
            this.m_ReportDefinition.AllowNewText = false;
            resources.ApplyResources(this.m_ReportDefinition, "m_ReportDefinition");
            this.m_ReportDefinition.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ReportDefinition.Name = "m_ReportDefinition";
            this.m_ReportDefinition.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ReportDefinition.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Name = "label7";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Name = "label6";
            // 
            // m_GeneralProperties
            // 
            resources.ApplyResources(this.m_GeneralProperties, "m_GeneralProperties");
            this.m_GeneralProperties.BackColor = System.Drawing.Color.Transparent;
            this.m_GeneralProperties.Name = "m_GeneralProperties";
            // 
            // QueryProperties
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.gradientPanel1);
            this.Name = "QueryProperties";
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).EndInit();
            this.gradientPanel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataFrameLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportDefinition)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
        private GeneralProperties m_GeneralProperties;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// The first item of this combo acts as the "default" entry described in
        /// SelectedPreferredChannel.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ChannelComboBox;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ReportDefinition;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_DataFrameLayout;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonSelectReportTemplate;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonSelectViewSettings;
    }
}
