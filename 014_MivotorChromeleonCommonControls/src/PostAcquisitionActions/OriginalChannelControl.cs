/*
 * Shows a channel name either in a label or in an editable combo box, with a card layout choosing
 * which one is visible according to IsManualStep. In combo mode the text is checked on each change
 * and on Validating, and errors appear through an ErrorProvider. OriginalChannelNameChanged is
 * raised on text changes in either mode. Entering or dropping down the combo raises GetChannelList
 * so the host can supply names through SetChannelList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    // Control used for both writing and editing the original channel of a post-acquisition step
    public class OriginalChannelControl : UserControl
    {
        // If true, the channel name is shown read-only in a label instead of the combo box
        private bool m_IsManualStep;

        private IContainer components;
        private Panel m_PanelOriginalChannel;
        private Label m_LabelOriginalChannel;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxOriginalChannel;
        private Syncfusion.Windows.Forms.Tools.CardLayout m_CardLayoutOriginalChannel;
        private ErrorProvider m_errorProvider;

        // This property will be used to show or hide page
        public bool IsManualStep
        {
            get { return m_IsManualStep; }
            set
            {
                // SetCard reads this field, so the field must be set before it runs.
                m_IsManualStep = value;
                SetCard();
            }
        }

        // Property represents OriginalChannel name
        public StringValue OriginalChannel
        {
            get
            {
                // Reads whichever control belongs to the current mode and returns a new
                // StringValue on each call.
                string channelName = m_IsManualStep ? m_LabelOriginalChannel.Text : m_ComboBoxOriginalChannel.Text;
                return new StringValue(new TypeString(255, channelName, false, true, true));                
            }
            set
            {
                // Only the control for the current mode is written, so text set before
                // IsManualStep changes stays in the other control and is not carried over.
                if (m_IsManualStep)
                    m_LabelOriginalChannel.Text = (string)value;
                else
                    m_ComboBoxOriginalChannel.Text = (string)value;                  
            }
        }
        public event EventHandler OriginalChannelNameChanged;
        public event EventHandler GetChannelList;

        public OriginalChannelControl()
        {
            InitializeComponent();
            // The parameterless constructor starts in manual mode; the bool constructor chains
            // here, so SetCard runs twice.
            IsManualStep = true;
        }

        public OriginalChannelControl(bool isManualStep)
            : this()
        {
            IsManualStep = isManualStep;
        }

        private void SetCard()
        {
            // These card names must match the card names loaded from resources in
            // InitializeComponent.
            m_CardLayoutOriginalChannel.Show(m_IsManualStep ? "Card1" : "Card2");
        }

        // Method to validate original channel name
        private bool ValidateOriginalChannelName()
        {            
            string newName = m_ComboBoxOriginalChannel.Text;
            // Empty text gets its own resource message and never reaches the parser.
            if (string.IsNullOrEmpty(newName))
            {
                m_errorProvider.SetError(m_ComboBoxOriginalChannel, Resources.ErrorEmptyName);
                return false;
            }

            StringValue nameValue = new StringValue(new TypeString(255, m_ComboBoxOriginalChannel.Text, false, true, false));
            ParseResult parseResult = nameValue.Validate(newName);
            if (!parseResult.Success)
            {
                m_errorProvider.SetError(m_ComboBoxOriginalChannel, parseResult.Message);
                return false;
            }

            // An empty error string removes the error icon.
            m_errorProvider.SetError(m_ComboBoxOriginalChannel, string.Empty);
            return true;
        }

        private void OnOriginalChannelNameChanged(object sender, EventArgs e)
        {
            // Only combo mode is validated, but the event also fires in label mode, for example
            // when the OriginalChannel setter changes the label.
            if (!m_IsManualStep)
                ValidateOriginalChannelName();

            EventHandler handler = OriginalChannelNameChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void OnOriginalChannelNameValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {   
            // Cancelling keeps focus in the combo until the name is valid.
            if (!m_IsManualStep && !ValidateOriginalChannelName())
                e.Cancel = true;
        }

        private void OnComboBoxOriginalChannelDropDown(object sender, EventArgs e)
        {
            // A handler can answer by calling SetChannelList, which rebinds the combo's items.
            if (GetChannelList != null)
                GetChannelList(this, new EventArgs());
        }

        private void OnComboBoxOriginalChannelEnter(object sender, EventArgs e)
        {
            if (GetChannelList != null)
                GetChannelList(this, new EventArgs());
        }

        private void OnOriginalChannelControlLayout(object sender, LayoutEventArgs e)
        {
            this.SuspendLayout();
            m_PanelOriginalChannel.Width = this.Width;
            // Leaves room for the error icon beside the combo: a width of 200 with a 16-pixel icon
            // and 3-pixel padding gives a combo of 181.
            m_ComboBoxOriginalChannel.Width = this.Width - m_errorProvider.Icon.Width - m_errorProvider.GetIconPadding(m_ComboBoxOriginalChannel);
            this.ResumeLayout();
        }

        // Fill ComboBoxOriginalChannel with channel list
        public void SetChannelList(List<string> actionChannelList)
        {           
            // Unhooks TextChanged so that rebinding the data source does not run validation or
            // raise OriginalChannelNameChanged.
            m_ComboBoxOriginalChannel.TextChanged -= OnOriginalChannelNameChanged;
            // Saves the typed name because changing the DataSource can replace the text, and
            // restores it after the rebind.
            string channelName = m_ComboBoxOriginalChannel.Text;
            m_ComboBoxOriginalChannel.DataSource = actionChannelList;
            m_ComboBoxOriginalChannel.Text = channelName;
            m_ComboBoxOriginalChannel.TextChanged += OnOriginalChannelNameChanged;           
        }        

        protected override void Dispose(bool disposing)
        {
            // components holds the card layout and the error provider, so disposing it releases
            // both.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OriginalChannelControl));
            this.m_PanelOriginalChannel = new Panel();
            this.m_ComboBoxOriginalChannel = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_LabelOriginalChannel = new Label();
            this.m_CardLayoutOriginalChannel = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_errorProvider = new ErrorProvider(this.components);
            this.m_PanelOriginalChannel.SuspendLayout();
            ((ISupportInitialize)(this.m_ComboBoxOriginalChannel)).BeginInit();
            ((ISupportInitialize)(this.m_CardLayoutOriginalChannel)).BeginInit();
            ((ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PanelOriginalChannel
            // 
            this.m_PanelOriginalChannel.Controls.Add(this.m_ComboBoxOriginalChannel);
            this.m_PanelOriginalChannel.Controls.Add(this.m_LabelOriginalChannel);
            resources.ApplyResources(this.m_PanelOriginalChannel, "m_PanelOriginalChannel");
            this.m_PanelOriginalChannel.Name = "m_PanelOriginalChannel";
            // 
            // m_ComboBoxOriginalChannel
            // 
            this.m_ComboBoxOriginalChannel.BackColor = Color.FromArgb(234, 242, 251);
            this.m_CardLayoutOriginalChannel.SetCardName(this.m_ComboBoxOriginalChannel, resources.GetString("m_ComboBoxOriginalChannel.CardName"));
            resources.ApplyResources(this.m_ComboBoxOriginalChannel, "m_ComboBoxOriginalChannel");
            this.m_CardLayoutOriginalChannel.SetMinimumSize(this.m_ComboBoxOriginalChannel, (Size)resources.GetObject("m_ComboBoxOriginalChannel.MinimumSize"));
            this.m_ComboBoxOriginalChannel.Name = "m_ComboBoxOriginalChannel";
            this.m_ComboBoxOriginalChannel.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_CardLayoutOriginalChannel.SetPreferredSize(this.m_ComboBoxOriginalChannel, (Size)resources.GetObject("m_ComboBoxOriginalChannel.PreferredSize"));
            this.m_ComboBoxOriginalChannel.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ComboBoxOriginalChannel.DropDown += new EventHandler(this.OnComboBoxOriginalChannelDropDown);
            this.m_ComboBoxOriginalChannel.TextChanged += new EventHandler(this.OnOriginalChannelNameChanged);
            this.m_ComboBoxOriginalChannel.Enter += new EventHandler(this.OnComboBoxOriginalChannelEnter);
            this.m_ComboBoxOriginalChannel.Validating += new CancelEventHandler(this.OnOriginalChannelNameValidating);
            // 
            // m_LabelOriginalChannel
            // 
            this.m_CardLayoutOriginalChannel.SetCardName(this.m_LabelOriginalChannel, resources.GetString("m_LabelOriginalChannel.CardName"));
            resources.ApplyResources(this.m_LabelOriginalChannel, "m_LabelOriginalChannel");
            this.m_CardLayoutOriginalChannel.SetMinimumSize(this.m_LabelOriginalChannel, (Size)resources.GetObject("m_LabelOriginalChannel.MinimumSize1"));
            this.m_LabelOriginalChannel.Name = "m_LabelOriginalChannel";
            this.m_CardLayoutOriginalChannel.SetPreferredSize(this.m_LabelOriginalChannel, (Size)resources.GetObject("m_LabelOriginalChannel.PreferredSize"));
            this.m_LabelOriginalChannel.TextChanged += new EventHandler(this.OnOriginalChannelNameChanged);
            // 
            // m_CardLayoutOriginalChannel
            // 
            this.m_CardLayoutOriginalChannel.AutoLayout = false;
            this.m_CardLayoutOriginalChannel.ContainerControl = this.m_PanelOriginalChannel;
            resources.ApplyResources(this.m_CardLayoutOriginalChannel, "m_CardLayoutOriginalChannel");
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // OriginalChannelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelOriginalChannel);
            this.Name = "OriginalChannelControl";
            this.Layout += new LayoutEventHandler(this.OnOriginalChannelControlLayout);
            this.m_PanelOriginalChannel.ResumeLayout(false);
            ((ISupportInitialize)(this.m_ComboBoxOriginalChannel)).EndInit();
            ((ISupportInitialize)(this.m_CardLayoutOriginalChannel)).EndInit();
            ((ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
