namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;

    public class AutorepeatChannelSettingsControl : UserControl
    {
        #region Controls (Initialization and Declaration)

        private IAutoRepeatChannelSettings m_AutoRepeatChannelSettings;

        private IAutoRepeatAreaDescription m_AutoRepeatAreaDescription;

        private bool m_IsInitialized;

        #endregion

        public AutorepeatChannelSettingsControl()
        {
            InitializeComponent();
        }

        public bool IsInitialized
        {
            get
            {
                return m_IsInitialized;
            }
        }

        public void Initialize(Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            if (IsInitialized)
            {
                return;
            }

            m_AutoRepeatChannelSettings = autoRepeatAreaDescription.AutoRepeatChannelSettings;
            m_AutoRepeatAreaDescription = autoRepeatAreaDescription;

            InitializeChannelList(m_AutoRepeatChannelSettings);
            InitializeDetectorList(m_AutoRepeatChannelSettings);
            InitializeRepeatType(m_AutoRepeatChannelSettings.RepeatType);

            CheckSupportAutorepeating();

            m_IsInitialized = true;
        }

        #region Channel Settings

        private void InitializeChannelList(IAutoRepeatChannelSettings autoRepeatChannelSettings)
        {
            checkedListBoxChannels.Items.Clear();

            foreach (var channel in autoRepeatChannelSettings.GetAvailableChannels())
            {
                var localizedChannelName = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities.ChannelHelper.TryGetChannelLocalizedName(channel.ChannelName);

                if (checkedListBoxChannels.Items.Contains(localizedChannelName))
                {
                    continue;
                }

                if (autoRepeatChannelSettings.SelectedChannelNames.Contains(channel.ChannelName))
                {
                    checkedListBoxChannels.Items.Add(localizedChannelName, true);
                    continue;
                }

                checkedListBoxChannels.Items.Add(localizedChannelName, false);
            }
        }

        #endregion

        #region Detector Settings

        private void InitializeDetectorList(IAutoRepeatChannelSettings autoRepeatChannelSettings)
        {
            checkedListBoxDetectors.Items.Clear();

            foreach (var detectorName in autoRepeatChannelSettings.GetAvailableDetectors())
            {
                if (checkedListBoxDetectors.Items.Contains(detectorName))
                {
                    continue;
                }

                if (autoRepeatChannelSettings.SelectedDetectors.Contains(detectorName))
                {
                    checkedListBoxDetectors.Items.Add(detectorName, true);
                    continue;
                }

                checkedListBoxDetectors.Items.Add(detectorName, false);
            }
        }

        #endregion

        #region Repeat Type

        private void InitializeRepeatType(ChannelRepeatType channelRepeatType)
        {
            if (channelRepeatType == ChannelRepeatType.RepeatAllChannels)
            {
                radioButtonAdvRepeatAllChannels.Checked = true;
                return;
            }

            if (channelRepeatType == ChannelRepeatType.RepeatAllChannelsWithSameDetector)
            {
                radioButtonAdvRepeatAllChannelsWithSameDetector.Checked = true;
                return;
            }

            if (channelRepeatType == ChannelRepeatType.RepeatAllChannelsWithSelectedDetectors)
            {
                radioButtonAdvRepeatAllChannelsWithSelectedDetectors.Checked = true;
                return;
            }

            if (channelRepeatType == ChannelRepeatType.RepeatSelectedChannels)
            {
                radioButtonAdvRepeatSelectedChannels.Checked = true;
            }
        }

        #endregion

        private System.Collections.Generic.IEnumerable<string> SelectedChannels
        {
            get
            {
                System.Collections.Generic.IList<string> collection =
                    new System.Collections.Generic.List<string>();

                foreach (string eachCheckedChannel in checkedListBoxChannels.CheckedItems)
                {
                    collection.Add(
                        Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities.ChannelHelper.TryGetChannelInvariantName(eachCheckedChannel));
                }
                return collection;
            }
        }

        private System.Collections.Generic.IList<string> SelectedDetectors
        {
            get
            {
                System.Collections.Generic.IList<string> collection =
                    new System.Collections.Generic.List<string>();

                foreach (string eachCheckedDetector in checkedListBoxDetectors.CheckedItems)
                {
                    collection.Add(eachCheckedDetector);
                }
                return collection;
            }
        }

        public void CheckSupportAutorepeating()
        {
            autorepeatInfoBox.Visible = !autorepeatInfoBox.CheckAutorepeatSettings(m_AutoRepeatAreaDescription);
        }

        #region Event Handling

        private void OnRadioCheckChanged(object sender, System.EventArgs e)
        {
            var isSelectedChannels = false;
            var isChannelsWithSelectedDetectors = false;

            if (radioButtonAdvRepeatAllChannels.Checked)
            {
                m_AutoRepeatChannelSettings.RepeatType = ChannelRepeatType.RepeatAllChannels;
            }
            else if (radioButtonAdvRepeatAllChannelsWithSameDetector.Checked)
            {
                m_AutoRepeatChannelSettings.RepeatType = ChannelRepeatType.RepeatAllChannelsWithSameDetector;
            }
            else if (radioButtonAdvRepeatAllChannelsWithSelectedDetectors.Checked)
            {
                m_AutoRepeatChannelSettings.RepeatType = ChannelRepeatType.RepeatAllChannelsWithSelectedDetectors;
                isChannelsWithSelectedDetectors = true;
            }
            else if (radioButtonAdvRepeatSelectedChannels.Checked)
            {
                m_AutoRepeatChannelSettings.RepeatType = ChannelRepeatType.RepeatSelectedChannels;
                isSelectedChannels = true;
            }

            checkedListBoxChannels.Enabled = isSelectedChannels;
            checkedListBoxDetectors.Enabled = isChannelsWithSelectedDetectors;
            CheckSupportAutorepeating();
        }

        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (sender == checkedListBoxChannels)
            {
                m_AutoRepeatChannelSettings.SelectedChannelNames = this.SelectedChannels;
                return;
            }

            if (sender == checkedListBoxDetectors)
            {
                m_AutoRepeatChannelSettings.SelectedDetectors = this.SelectedDetectors;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatChannelSettingsControl));
            this.radioButtonAdvRepeatAllChannels = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvRepeatSelectedChannels = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.checkedListBoxChannels = new System.Windows.Forms.CheckedListBox();
            this.radioButtonAdvRepeatAllChannelsWithSameDetector = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.checkedListBoxDetectors = new System.Windows.Forms.CheckedListBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.autorepeatInfoBox = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatInfoBox();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatSelectedChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannelsWithSameDetector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors)).BeginInit();
            this.SuspendLayout();
            // 
            // radioButtonAdvRepeatAllChannels
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatAllChannels, "radioButtonAdvRepeatAllChannels");
            this.radioButtonAdvRepeatAllChannels.AutoHeight = true;
            this.radioButtonAdvRepeatAllChannels.Name = "radioButtonAdvRepeatAllChannels";
            this.radioButtonAdvRepeatAllChannels.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvRepeatAllChannels.ThemesEnabled = false;
            this.radioButtonAdvRepeatAllChannels.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // radioButtonAdvRepeatSelectedChannels
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatSelectedChannels, "radioButtonAdvRepeatSelectedChannels");
            this.radioButtonAdvRepeatSelectedChannels.AutoHeight = true;
            this.radioButtonAdvRepeatSelectedChannels.Name = "radioButtonAdvRepeatSelectedChannels";
            this.radioButtonAdvRepeatSelectedChannels.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvRepeatSelectedChannels.ThemesEnabled = false;
            this.radioButtonAdvRepeatSelectedChannels.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // checkedListBoxChannels
            // 
            resources.ApplyResources(this.checkedListBoxChannels, "checkedListBoxChannels");
            this.checkedListBoxChannels.CheckOnClick = true;
            this.checkedListBoxChannels.FormattingEnabled = true;
            this.checkedListBoxChannels.Name = "checkedListBoxChannels";
            this.checkedListBoxChannels.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // radioButtonAdvRepeatAllChannelsWithSameDetector
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatAllChannelsWithSameDetector, "radioButtonAdvRepeatAllChannelsWithSameDetector");
            this.radioButtonAdvRepeatAllChannelsWithSameDetector.AutoHeight = true;
            this.radioButtonAdvRepeatAllChannelsWithSameDetector.Name = "radioButtonAdvRepeatAllChannelsWithSameDetector";
            this.radioButtonAdvRepeatAllChannelsWithSameDetector.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvRepeatAllChannelsWithSameDetector.ThemesEnabled = false;
            this.radioButtonAdvRepeatAllChannelsWithSameDetector.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // radioButtonAdvRepeatAllChannelsWithSelectedDetectors
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors, "radioButtonAdvRepeatAllChannelsWithSelectedDetectors");
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors.AutoHeight = true;
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors.Name = "radioButtonAdvRepeatAllChannelsWithSelectedDetectors";
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors.ThemesEnabled = false;
            this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // checkedListBoxDetectors
            // 
            resources.ApplyResources(this.checkedListBoxDetectors, "checkedListBoxDetectors");
            this.checkedListBoxDetectors.CheckOnClick = true;
            this.checkedListBoxDetectors.FormattingEnabled = true;
            this.checkedListBoxDetectors.Name = "checkedListBoxDetectors";
            this.checkedListBoxDetectors.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // autorepeatInfoBox
            // 
            resources.ApplyResources(this.autorepeatInfoBox, "autorepeatInfoBox");
            this.autorepeatInfoBox.Name = "autorepeatInfoBox";
            // 
            // AutorepeatChannelSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.autorepeatInfoBox);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.checkedListBoxDetectors);
            this.Controls.Add(this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors);
            this.Controls.Add(this.radioButtonAdvRepeatAllChannelsWithSameDetector);
            this.Controls.Add(this.checkedListBoxChannels);
            this.Controls.Add(this.radioButtonAdvRepeatSelectedChannels);
            this.Controls.Add(this.radioButtonAdvRepeatAllChannels);
            this.MinimumSize = new System.Drawing.Size(389, 275);
            this.Name = "AutorepeatChannelSettingsControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatSelectedChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannelsWithSameDetector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllChannelsWithSelectedDetectors)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        //-----------------------
        // Controls
        //-----------------------
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatAllChannels;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatSelectedChannels;
        private System.Windows.Forms.CheckedListBox checkedListBoxChannels;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatAllChannelsWithSameDetector;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatAllChannelsWithSelectedDetectors;
        private System.Windows.Forms.CheckedListBox checkedListBoxDetectors;
        private System.Windows.Forms.Label labelTitle;
        private AutorepeatInfoBox autorepeatInfoBox;
    }
}
