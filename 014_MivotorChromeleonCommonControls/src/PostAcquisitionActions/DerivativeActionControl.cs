/*
 * Edits a DerivativeAction with three inputs: a channel chooser sets the source channel, two radio
 * buttons pick the first or second derivative, and a text box holds the result channel name. Each
 * change is written back into the action. A change of source channel or derivative order proposes
 * a result name from a resource format string filled with both values, until the user edits the
 * name directly. Requests for a channel list from the chooser are passed on through
 * GetActionChannelList and answered through SetChannelList.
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
    public sealed class DerivativeActionControl : ChannelActionControl, IOriginalChannelHelper
    {
        /// <summary>
        /// True only while NewChannelNameProposal writes the text box, so that write is not
        /// mistaken for a user edit.
        /// </summary>
        private bool m_UpdatingChannelName;
        /// <summary>
        /// Once a user edit sets this, neither a channel change nor an order change proposes a name
        /// again.
        /// </summary>
        private bool m_CustomChannelName;

        #region Action

        /// <summary>
        /// The as cast yields null when m_Action is not a DerivativeAction, and every handler below
        /// dereferences it.
        /// </summary>
        public DerivativeAction Action
        {
            get { return m_Action as DerivativeAction; }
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
        public DerivativeActionControl()
            : base( new DerivativeAction(), true )
        {
            InitializeComponent();
            SetUpControl();
        }

        public DerivativeActionControl( IRCAction baseAction )
            : base( baseAction, false )
        {
            InitializeComponent();
            SetUpControl();
        }
        #endregion

        #region Design

        /// <summary>
        /// A Derivative value other than 1 or 2 leaves both radio buttons unchecked. The handlers
        /// are already wired, so if the text write changes the box, it counts as a user edit and
        /// stops later proposals.
        /// </summary>
        private void SetUpControl()
        {
            ResultChannelTextBox = m_tbResultChannel;
            m_OriginalChannelControl.IsManualStep = m_IsManualStep;
            m_OriginalChannelControl.OriginalChannel = Action.OriginalChannel;
            OriginalChannel = (string)Action.OriginalChannel; 
            m_rbFirst.Checked = ( Action.Derivative == 1 );
            m_rbSecond.Checked = ( Action.Derivative == 2 );
            m_tbResultChannel.Text = (string)Action.ResultChannel;

            m_OriginalChannelControl.GetChannelList += OnGetChannelList;
        }

        private void OnOriginalChannelNameChanged( object sender, EventArgs e )
        {
            // Ordinal comparison: an echo of the value the action already holds causes no update
            // and no new proposal.
            if ( string.CompareOrdinal( Action.OriginalChannel.Value, m_OriginalChannelControl.OriginalChannel.Value ) != 0 )
            {
                Action.OriginalChannel = m_OriginalChannelControl.OriginalChannel;
                OriginalChannel = (string)Action.OriginalChannel;
                NewChannelNameProposal();
            }
        }

        /// <summary>
        /// Any change not made by NewChannelNameProposal marks the name as custom. The new text is
        /// then stored as a fresh StringValue.
        /// </summary>
        private void OnResultChannelNameChanged( object sender, EventArgs e )
        {
            ValidateResultChannelName();
            
            if (!m_UpdatingChannelName) // user action
            {
                m_CustomChannelName = true;
            }

            StringValue temp = new StringValue();
            temp.Value = m_tbResultChannel.Text;
            Action.ResultChannel = temp;
        }

        /// <summary>
        /// Only m_rbFirst's GroupCheckChanged is wired, and the order is read from that button
        /// alone: checked gives 1, unchecked gives 2. Example: Derivative is 1 and the user picks
        /// Second, so m_rbFirst.Checked is false; 2 differs from 1, so Derivative becomes 2 and a
        /// new name is proposed.
        /// </summary>
        private void OnFirstGroupCheckChanged( object sender, EventArgs e )
        {
            // Since we listen to the group check change event (the second check box is refreshed after the first one group check changes)
            // we do nothing if both values are the same
            if( Action.Derivative != ( m_rbFirst.Checked ? 1 : 2 ) )
            {
                Action.Derivative = ( m_rbFirst.Checked ? 1 : 2 );
                NewChannelNameProposal();
            }
        }

        /// <summary>
        /// Cancels when any child control fails validation, which keeps focus inside this control.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (!ValidateChildren())
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region IOriginalChannelHelper Implementation
        public event System.EventHandler GetActionChannelList;

        /// <summary>
        /// Raised with this control as sender so that a handler can answer through SetChannelList.
        /// </summary>
        public void OnGetChannelList( object sender, EventArgs e )
        {
            if (GetActionChannelList != null)
            {
                GetActionChannelList.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns two entries, the source channel name followed by the result name.
        /// </summary>
        public System.Collections.Generic.List<string> GetControlChannelList()
        {
            System.Collections.Generic.List<string> channelListControl = new System.Collections.Generic.List<string>
            {
                (string)m_OriginalChannelControl.OriginalChannel, m_tbResultChannel.Text
            };
            return channelListControl;
        }

        public void SetChannelList ( System.Collections.Generic.List<string> channelList )
        {
            this.OriginalChannelControl.SetChannelList(channelList);
        }
        #endregion IOriginalChannelHelper Implementation

        #region Helper
        
        /// <summary>
        /// An empty source gives an empty name. Otherwise the format gets the source name as
        /// argument 0 and the order (1 or 2) as argument 1, formatted with the current culture. The
        /// flag is raised around the text box write so the resulting TextChanged does not mark the
        /// name as custom.
        /// </summary>
        private void NewChannelNameProposal()
        {
            if (!m_UpdatingChannelName && !m_CustomChannelName)
            {
                m_UpdatingChannelName = true;
                string newResultChannelName = string.IsNullOrEmpty( Action.OriginalChannel ) ? string.Empty
                                                    : string.Format( Properties.Resources.DerivativesChannelNameProposal,
                                                        Action.OriginalChannel, Action.Derivative );
                m_tbResultChannel.Text = Action.ResultChannel = new StringValue( new TypeString( 255, newResultChannelName, false, true, false ) );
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
        /// Wires the chooser's OriginalChannelNameChanged, the text box's TextChanged and
        /// m_rbFirst's GroupCheckChanged, and places both radio buttons in panel2. The empty
        /// StringValue given to the chooser here is replaced in SetUpControl.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DerivativeActionControl));
            Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new Mivotor.Chromeleon.Common.DataTypes.StringValue();
            Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new Mivotor.Chromeleon.Common.DataTypes.TypeString();
            Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_rbFirst = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbSecond = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.label2 = new System.Windows.Forms.Label();
            this.m_tbResultChannel = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_OriginalChannelControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.OriginalChannelControl();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbFirst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbSecond)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.m_rbFirst);
            this.panel2.Controls.Add(this.m_rbSecond);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // m_rbFirst
            // 
            resources.ApplyResources(this.m_rbFirst, "m_rbFirst");
            this.m_rbFirst.MetroColor = System.Drawing.Color.Empty;
            this.m_rbFirst.Name = "m_rbFirst";
            this.m_rbFirst.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_rbFirst.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_rbFirst.ThemesEnabled = false;
            this.m_rbFirst.GroupCheckChanged += new System.EventHandler(this.OnFirstGroupCheckChanged);
            // 
            // m_rbSecond
            // 
            resources.ApplyResources(this.m_rbSecond, "m_rbSecond");
            this.m_rbSecond.MetroColor = System.Drawing.Color.Empty;
            this.m_rbSecond.Name = "m_rbSecond";
            this.m_rbSecond.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_rbSecond.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_rbSecond.ThemesEnabled = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_tbResultChannel
            // 
            resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
            this.m_tbResultChannel.Name = "m_tbResultChannel";
            this.m_tbResultChannel.TextChanged += new System.EventHandler(this.OnResultChannelNameChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_OriginalChannelControl
            // 
            resources.ApplyResources(this.m_OriginalChannelControl, "m_OriginalChannelControl");
            this.m_OriginalChannelControl.IsManualStep = false;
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
            // DerivativeActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_OriginalChannelControl);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_tbResultChannel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Name = "DerivativeActionControl";
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_rbFirst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbSecond)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox m_tbResultChannel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbSecond;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbFirst;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private OriginalChannelControl m_OriginalChannelControl;

        #endregion

    }

}
