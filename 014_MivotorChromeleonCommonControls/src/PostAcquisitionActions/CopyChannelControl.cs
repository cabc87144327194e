/*
 * Edits a CopyChannelAction in a Windows Forms control. An OriginalChannelControl picks the source
 * channel and a text box holds the result channel name, and each change is written straight back
 * into the action. When the source channel changes, a result name is proposed from a resource
 * format string until the user types a name of their own, after which no more proposals are made.
 * Requests for a channel list from the chooser are passed on through the GetActionChannelList
 * event, and the list comes back through SetChannelList.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public sealed class CopyChannelControl : ChannelActionControl, IOriginalChannelHelper
    {
        /// <summary>
        /// True while NewChannelNameProposal writes the text box, so the TextChanged handler can
        /// tell that write apart from a user edit.
        /// </summary>
        private bool m_UpdatingChannelName;
        /// <summary>
        /// Set by the first result-name change made outside NewChannelNameProposal and never
        /// cleared; once true, no further names are proposed.
        /// </summary>
        private bool m_CustomChannelName;

        #region Action

        /// <summary>
        /// m_Action is cast with as, so this is null when the stored action is not a
        /// CopyChannelAction, and the handlers below would then fail on their first access.
        /// </summary>
        public CopyChannelAction Action
        {
            get { return m_Action as CopyChannelAction; }
        }

        /// <summary>
        /// Control with the channel chooser
        /// </summary>
        public OriginalChannelControl OriginalChannelControl
        {
            get { return m_OriginalChannelControl; }
        }
        #endregion

        #region Constructors

        public CopyChannelControl()
            : base( new CopyChannelAction(), true )
        {
            InitializeComponent();
            
            SetupControl();
        }

        public CopyChannelControl( IRCAction baseAction )
            : base( baseAction, false )
        {
            InitializeComponent();

            SetupControl();
        }

        #endregion

        #region Design

        /// <summary>
        /// Runs after InitializeComponent has wired the handlers, so these assignments can reach
        /// them. The text box write happens with m_UpdatingChannelName false, so if it changes the
        /// text it counts as a user edit and sets m_CustomChannelName.
        /// </summary>
        void SetupControl()
        {
            ResultChannelTextBox = m_tbResultChannel;

            m_OriginalChannelControl.IsManualStep = m_IsManualStep;
            m_OriginalChannelControl.OriginalChannel = Action.OriginalChannel;
            OriginalChannel = (string)Action.OriginalChannel; 

            m_tbResultChannel.Text = (string)Action.ResultChannel;

            m_OriginalChannelControl.GetChannelList += OnGetChannelList;
        }

        void OnOriginalChannelNameChanged( object sender, EventArgs e )
        {
            // The ordinal comparison skips the update when the chooser reports the value the
            // action already holds, for example the value SetupControl just copied in.
            if ( String.CompareOrdinal( Action.OriginalChannel.Value, m_OriginalChannelControl.OriginalChannel.Value ) != 0 )
            {
                Action.OriginalChannel = m_OriginalChannelControl.OriginalChannel;
                OriginalChannel = (string)Action.OriginalChannel;
                NewChannelNameProposal();
            }
        }

        void OnResultChannelNameChanged( object sender, EventArgs e )
        {
            ValidateResultChannelName();
            
            if (!m_UpdatingChannelName) // user action
            {
                m_CustomChannelName = true;
            }
            
            // Each change stores a fresh StringValue, so Action.ResultChannel follows the box text
            // after every edit.
            StringValue temp = new StringValue();
            temp.Value = m_tbResultChannel.Text;
            Action.ResultChannel = temp;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);

            if (!ValidateChildren())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// In a manual step the name is accepted without checking; otherwise focus cannot leave the
        /// box while ValidateResultChannelName fails.
        /// </summary>
        void OnResultChannelNameValidating( object sender, CancelEventArgs e )
        {
            if (!m_IsManualStep)
            {
                e.Cancel = !ValidateResultChannelName();
            }
        }

        #endregion

        #region IOriginalChannelHelper Implementation

        public event System.EventHandler GetActionChannelList;

        /// <summary>
        /// Passes the chooser's request on with this control as sender, so a handler can reply
        /// through SetChannelList.
        /// </summary>
        public void OnGetChannelList( object sender, EventArgs e)
        {
            if (GetActionChannelList != null)
            {
                GetActionChannelList.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns exactly two entries, the source channel name first and the result name second.
        /// </summary>
        public System.Collections.Generic.List<string> GetControlChannelList()
        {
            System.Collections.Generic.List<string> channelListControl = new System.Collections.Generic.List<string>
            {
                (string)m_OriginalChannelControl.OriginalChannel, m_tbResultChannel.Text
            };
            return channelListControl;
        }

        public void SetChannelList(System.Collections.Generic.List<string> channelList)
        {
            this.OriginalChannelControl.SetChannelList(channelList);
        }

        #endregion IOriginalChannelHelper Implementation

        #region Helpers

        /// <summary>
        /// An empty source gives an empty name; otherwise the resource format is filled with the
        /// source name. The flag is raised before the text box write so that the TextChanged it
        /// causes is not taken as a user edit. If the text does change, that handler then replaces
        /// Action.ResultChannel with a StringValue built from the text.
        /// </summary>
        private void NewChannelNameProposal()
        {
            if (!m_UpdatingChannelName && !m_CustomChannelName)
            {
                m_UpdatingChannelName = true;
                string newName = string.IsNullOrEmpty( Action.OriginalChannel ) ? string.Empty
                    : string.Format( System.Globalization.CultureInfo.CurrentCulture, 
                        Properties.Resources.CopyChannelNameProposal, Action.OriginalChannel );
                m_tbResultChannel.Text = Action.ResultChannel = new StringValue( new TypeString( 255, newName, false, true, false ) );
                m_UpdatingChannelName = false;
            }
        }
        #endregion

        #region Dispose and InitializeComponent

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Wires OriginalChannelNameChanged, TextChanged and Validating. The empty StringValue
        /// given to the chooser here is replaced in SetupControl.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyChannelControl));
            Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new Mivotor.Chromeleon.Common.DataTypes.StringValue();
            Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new Mivotor.Chromeleon.Common.DataTypes.TypeString();
            Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
            this.m_OriginalChannelControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.OriginalChannelControl();
            this.m_tbResultChannel = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_OriginalChannelControl
            // 
            this.m_OriginalChannelControl.IsManualStep = false;
            resources.ApplyResources(this.m_OriginalChannelControl, "m_OriginalChannelControl");
            this.m_OriginalChannelControl.Name = "m_OriginalChannelControl";
            stringValue1.BindingValue = "";
            typeString1.AllowEmptyString = true;
            typeString1.AllowNullValue = false;
            typeString1.Default = "";
            typeString1.IsValueReadOnly = true;
            typeString1.MaxLength = 255;
            stringValue1.ChromeleonType = typeString1;
            stringFormatInfo1.CultureInvariant = false;
            stringFormatInfo1.UseNames = true;
            stringValue1.DefaultFormatInfo = stringFormatInfo1;
            stringValue1.UncheckedValue = "";
            stringValue1.Value = "";
            this.m_OriginalChannelControl.OriginalChannel = stringValue1;
            this.m_OriginalChannelControl.OriginalChannelNameChanged += new System.EventHandler(this.OnOriginalChannelNameChanged);
            // 
            // m_tbResultChannel
            // 
            resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
            this.m_tbResultChannel.Name = "m_tbResultChannel";
            this.m_tbResultChannel.TextChanged += new System.EventHandler(this.OnResultChannelNameChanged);
            this.m_tbResultChannel.Validating += new System.ComponentModel.CancelEventHandler(this.OnResultChannelNameValidating);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CopyChannelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_OriginalChannelControl);
            this.Controls.Add(this.m_tbResultChannel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "CopyChannelControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_tbResultChannel;
        private OriginalChannelControl m_OriginalChannelControl;

        #endregion

    }
}
