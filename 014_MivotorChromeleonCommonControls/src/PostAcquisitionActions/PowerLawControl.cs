#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	/// <summary>
	/// Provides the user interface for the power law recalculation postacquisition action.
	/// </summary>
	/// <remarks>
	/// This control can either be run as standalone control valid for all normal controls, i.e. one with
	/// the default constructor, or as a control valid only for Quan Processing Methods with the second constructor,
	/// that passes in the specific action, i.e. for recalculation.
	/// </remarks>
	public sealed class PowerLawControl : ChannelActionControl, IOriginalChannelHelper
	{
		/// <summary>
		/// Constructor call that creates a new action and is not opened specifically for a recalculation method.
		/// </summary>
		public PowerLawControl()
			: base( new PowerLawAction(), true )
		{
			InitializeComponent();
			SetUpControl();
		}
		
		/// <summary>
		/// Constructor call that uses an existing action and the control has to behave accordingly
		/// </summary>
		/// <param name="baseAction">Taken for updating the information</param>
		public PowerLawControl( IRCAction baseAction )
			: base( baseAction, false )
		{
			InitializeComponent();
			SetUpControl();
		}

		#region Non-Public Methods

		/// <summary>
		/// The action actually belonging to this control.
		/// </summary>
		public PowerLawAction Action
		{
			get
			{
				return m_Action as PowerLawAction;
			}
		}
		
		/// <summary>
		/// Event to be fired uwhen the list is to be retrieved from outside
		/// </summary>
		public event EventHandler GetActionChannelList;

		/// <summary>
		/// The original channel selection customer control
		/// </summary>
		public OriginalChannelControl OriginalChannelControl
		{
			get
			{
				return m_OriginalChannelControl;
			}
		}

		/// <summary>
		/// Loads the current values into the shown controls
		/// </summary>
		private void SetUpControl()
		{
			ResultChannelTextBox = m_tbResultChannel;
			
			// IsManualStep is set before OriginalChannel so the child control takes on its mode
			// before it receives a value.
			m_OriginalChannelControl.IsManualStep = m_IsManualStep;
			m_OriginalChannelControl.OriginalChannel = Action.OriginalChannel;
			OriginalChannel = Action.OriginalChannel;
			// This raises OnPowerFactorValueChanged, which changes the action only when the values
			// differ by more than 0.01.
			m_nudPowerFactor.Value = ( decimal )Action.PowerFactor;
			// Setting Text here raises OnResultChannelNameChanged while m_UpdatingChannelName is
			// false, so a loaded name is then treated as a custom name and is not replaced by
			// later proposals.
			m_tbResultChannel.Text = Action.ResultChannel;
			
			// The handler is attached only after the values are loaded, so loading never asks for
			// the channel list.
			m_OriginalChannelControl.GetChannelList += OnGetChannelList;
		}


		/// <summary>
		/// Saves new information into the action
		/// </summary>
		private void OnOriginalChannelNameChanged( object sender, EventArgs e )
		{
			// The ordinal comparison skips the store and the name proposal when the same channel
			// is selected again.
			if ( string.CompareOrdinal( Action.OriginalChannel.Value, m_OriginalChannelControl.OriginalChannel.Value ) != 0 )
			{
				Action.OriginalChannel = m_OriginalChannelControl.OriginalChannel;
			    OriginalChannel = Action.OriginalChannel;

				NewChannelNameProposal();
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Saves new information into the action
		/// </summary>
		private void OnPowerFactorValueChanged( object sender, EventArgs e )
		{
            // The spinner steps by 0.05 with two decimals, so a difference of 0.01 or less is
            // treated as no change and does not trigger a new proposal.
            if (Math.Abs(Action.PowerFactor - (double)m_nudPowerFactor.Value) > 0.01)
            {
                Action.PowerFactor = ( double )m_nudPowerFactor.Value;

                NewChannelNameProposal();
            }
		}

		/// <summary>
		/// Overridden validation routine to implement actual control parameter checking
		/// </summary>
		/// <param name="e">The event arguments containing the cancel flag</param>
		protected override void OnValidating( CancelEventArgs e )
		{
			base.OnValidating( e );

			if ( !ValidateChildren() )
				e.Cancel = true;
		}

		/// <summary>
		/// Validates that the entered result channel name is valid in the sense that it's not already used by
		/// another channel to avoid duplicate channel names.
		/// </summary>
		/// <param name="sender">The result channel name textbox</param>
		/// <param name="e">Holder for the cancel flag</param>
		private void OnResultChannelNameValidating( object sender, CancelEventArgs e )
		{
			// Duplicate-name checking blocks focus from leaving only when the step is not manual.
			if ( !m_IsManualStep )
				e.Cancel = !ValidateResultChannelName();
		}

		/// <summary>
		/// Handles changes in the result channel name
		/// </summary>
		/// <param name="sender">The result channel textbox</param>
		/// <param name="e">Ignored</param>
		private void OnResultChannelNameChanged( object sender, EventArgs e )
		{
			// The name is checked on every edit, but the result of the check is ignored here; only
			// the Validating handler cancels.
			ValidateResultChannelName();
			
			// Only edits that do not come from NewChannelNameProposal mark the name as custom,
			// which stops later automatic proposals.
			if ( !m_UpdatingChannelName )
				m_CustomChannelName = true;
			
			StringValue value = new StringValue();
			value.Value = m_tbResultChannel.Text;
			Action.ResultChannel = value;
		}

		/// <summary>
		/// Tells the outside world that we need the available channel list
		/// </summary>
		public void OnGetChannelList( object sender, EventArgs e )
		{
			if ( GetActionChannelList != null )
				GetActionChannelList( this, new EventArgs() );
		}
		
		#endregion

		#region Public Interface

		/// <summary>
		/// Gets the current channel names in this control as a collection.
		/// </summary>
		/// <returns>
		/// Returns a collection containing the current values in the channel text boxes.
		/// </returns>
		public List<string> GetControlChannelList()
		{
			List<string> myChannels = new List<string>();

			// The original channel is added to the list of strings, and the result channel text
			// follows it, so this control always contributes two entries.
			myChannels.Add( m_OriginalChannelControl.OriginalChannel );
			myChannels.Add( m_tbResultChannel.Text );

			return myChannels;
		}

		/// <summary>
		/// Receives the reply with a list of channels and sets the channel list in this control
		/// </summary>
		/// <param name="channelList">The channels to use in this control</param>
		public void SetChannelList( List<string> channelList )
		{
			OriginalChannelControl.SetChannelList( channelList );
		}

		/// <summary>
		/// Tries to generate a new channel name from the new original channel name and the power factor
		/// used in this action, unless the user had previously chosen to enter a custom channel name.
		/// </summary>
		private void NewChannelNameProposal()
		{
			// m_UpdatingChannelName also prevents re-entry, because setting the text below raises
			// OnResultChannelNameChanged.
			if ( !m_UpdatingChannelName && !m_CustomChannelName )
			{
				m_UpdatingChannelName = true;

				// With no original channel the proposal is empty. Otherwise the power factor is
				// formatted with two decimals, for example 1.5 becomes "1.50".
				string nameProposal = string.IsNullOrEmpty( Action.OriginalChannel )
					                      ? string.Empty
					                      : string.Format( Properties.Resources.PowerLawNameProposal,
					                                       Action.OriginalChannel,
					                                       Action.PowerFactor.ToString( "F2" ) );

				// The proposal is stored in a string type with a maximum length of 255 before it
				// is shown, so the action and the text box get the same value.
				m_tbResultChannel.Text = ( Action.ResultChannel = new StringValue( new TypeString( 255, nameProposal, false, true, false ) ) );

				// The flag is reset only after the text has been set, so the TextChanged raised by
				// that assignment does not mark the name as custom.
				m_UpdatingChannelName = false;
			}
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Indicates that the name change in the result channel textbox is caused by the control code
		/// and not by the user.
		/// </summary>
		private bool m_UpdatingChannelName;

		/// <summary>
		/// Indicates that the user has entered a custom channel name and will not get a new proposal
		/// after a change to the selected channel.
		/// </summary>
		private bool m_CustomChannelName;

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox m_tbResultChannel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown m_nudPowerFactor;
		private System.Windows.Forms.Label label2;
		private OriginalChannelControl m_OriginalChannelControl;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PowerLawControl ) );
			Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new Mivotor.Chromeleon.Common.DataTypes.StringValue();
			Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new Mivotor.Chromeleon.Common.DataTypes.TypeString();
			Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
			this.m_OriginalChannelControl = new OriginalChannelControl();
			this.m_nudPowerFactor = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.m_tbResultChannel = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			( ( System.ComponentModel.ISupportInitialize )( this.m_nudPowerFactor ) ).BeginInit();
			this.SuspendLayout();
			// 
			// m_OriginalChannelControl
			// 
			resources.ApplyResources( this.m_OriginalChannelControl, "m_OriginalChannelControl" );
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
			this.m_OriginalChannelControl.OriginalChannelNameChanged += new System.EventHandler( this.OnOriginalChannelNameChanged );
			// 
			// m_nudPowerFactor
			// 
			this.m_nudPowerFactor.BackColor = System.Drawing.SystemColors.Control;
			this.m_nudPowerFactor.DecimalPlaces = 2;
			this.m_nudPowerFactor.Increment = new decimal( new int[] {
				5,
				0,
				0,
				131072} );
			resources.ApplyResources( this.m_nudPowerFactor, "m_nudPowerFactor" );
			this.m_nudPowerFactor.Maximum = new decimal( new int[] {
				30,
				0,
				0,
				65536} );
			this.m_nudPowerFactor.Minimum = new decimal( new int[] {
				5,
				0,
				0,
				65536} );
			this.m_nudPowerFactor.Name = "m_nudPowerFactor";
			this.m_nudPowerFactor.ReadOnly = true;
			this.m_nudPowerFactor.Value = new decimal( new int[] {
				1,
				0,
				0,
				0} );
			this.m_nudPowerFactor.ValueChanged += new System.EventHandler( this.OnPowerFactorValueChanged );
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			// 
			// m_tbResultChannel
			// 
			resources.ApplyResources( this.m_tbResultChannel, "m_tbResultChannel" );
			this.m_tbResultChannel.Name = "m_tbResultChannel";
			this.m_tbResultChannel.TextChanged += new System.EventHandler( this.OnResultChannelNameChanged );
			this.m_tbResultChannel.Validating += new System.ComponentModel.CancelEventHandler( this.OnResultChannelNameValidating );
			// 
			// label5
			// 
			resources.ApplyResources( this.label5, "label5" );
			this.label5.Name = "label5";
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			// 
			// PowerLawControl
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_OriginalChannelControl );
			this.Controls.Add( this.m_nudPowerFactor );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.m_tbResultChannel );
			this.Controls.Add( this.label5 );
			this.Controls.Add( this.label1 );
			this.IsValidResultName = true;
			this.Name = "PowerLawControl";
			( ( System.ComponentModel.ISupportInitialize )( this.m_nudPowerFactor ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
	}
}
