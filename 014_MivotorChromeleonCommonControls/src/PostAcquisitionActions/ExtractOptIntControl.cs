/*
 * Binds an ExtractOptIntChannelAction, covering its source channel, spectral field name, bandwidth
 * and result channel name. SetUpControl pushes the action's values into the two child controls and
 * the editors. Each change handler then writes the edited value back to the action. A result name
 * is proposed from the bandwidth when the action has none and whenever the bandwidth changes,
 * until the user types in the result box. Channel and spectral field lists are requested by
 * relaying the child controls' events through GetActionChannelList and GetActionSpectralFieldList.
 * Handlers can answer through SetChannelList and SetSpectralFieldList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	public partial class ExtractOptIntControl : ChannelActionControl, 
		IOriginalChannelHelper,
        IOriginalSpectralFieldHelper
	{
		/// <summary>
		/// Set on the first key press in the result box and never reset, which blocks every later
		/// automatic proposal.
		/// </summary>
		private bool m_ResultChannelEdited = false;
		public ExtractOptIntControl() : base(new ExtractOptIntChannelAction(), true)
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			SetUpControl();
		}

		public ExtractOptIntControl(IRCAction baseAction) : base(baseAction, false)
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			SetUpControl();
		}

		#region properties
		/// <summary>
		/// Null unless the base holds an ExtractOptIntChannelAction; the handlers use it without a
		/// check.
		/// </summary>
		public ExtractOptIntChannelAction Action
		{
			get{ return m_Action as ExtractOptIntChannelAction; }
		}

		public OriginalChannelControl OriginalChannelControl
		{
			get { return m_OriginalChannelControl; }
		}

		public SpectralFieldNameControl SpectralFieldNameControl
		{
			get { return m_SpectralFieldNameControl; }
		}

		#endregion properties

		#region methods
		/// <summary>
		/// Assigning the bandwidth fires OnBandwidthValueChanged, which sees an equal value and
		/// proposes nothing. The events for list requests are attached last, after all values are
		/// in place.
		/// </summary>
		private void SetUpControl()
		{
			ResultChannelTextBox = m_tbResultChannel;
			m_SpectralFieldNameControl.IsManualStep = m_IsManualStep;
			m_SpectralFieldNameControl.OriginalSpectralFieldName = Action.SpectralFieldName;
			m_OriginalChannelControl.IsManualStep = m_IsManualStep;
			m_OriginalChannelControl.OriginalChannel = Action.OriginalChannel;
			m_nudBandwidth.Value = Action.Bandwidth;
			// A null or empty stored name gets a proposal; otherwise the stored name is shown,
			// which raises TextChanged when it differs.
			if (String.IsNullOrEmpty (Action.ResultChannel))
				NewChannelNameProposal ();
			else
				m_tbResultChannel.Text = Action.ResultChannel;
			m_OriginalChannelControl.GetChannelList += new EventHandler(this.OnGetChannelList);
			m_SpectralFieldNameControl.GetSpectralFieldList +=
				new EventHandler(this.OnGetSpectralFieldList);
		}

		/// <summary>
		/// Example: bandwidth 4 passes "_" and 4 as format arguments. Zero or below passes two
		/// empty strings, so the name carries no bandwidth suffix. Setting Text raises TextChanged,
		/// which then replaces the stored StringValue with one holding just the text.
		/// </summary>
		private void NewChannelNameProposal()
		{
			// don't overide the user's changes
			if(! m_ResultChannelEdited )
			{
				string Name;
				if ((decimal)m_nudBandwidth.Value > 0)
					Name = String.Format(CultureInfo.CurrentCulture,
						Resources.OptIntResultChannel, "_", m_nudBandwidth.Value);
				else
					Name = String.Format(CultureInfo.CurrentCulture,
						Resources.OptIntResultChannel, string.Empty, string.Empty);
				m_tbResultChannel.Text = 
					Action.ResultChannel = new StringValue(new TypeString(255, Name));
			}

		}
		#endregion methods

		#region event handlers

		private void OnOriginalChannelNameChanged(object sender, EventArgs e)
		{
			// Replaces the action's original channel with the child control's value.
			Action.OriginalChannel = m_OriginalChannelControl.OriginalChannel;
		}

		private void OnSpectralFieldNameChanged(object sender, EventArgs e)
		{
			// Changes the value inside the existing SpectralFieldName instead of assigning a new
			// object.
			Action.SpectralFieldName.Value = m_SpectralFieldNameControl.OriginalSpectralFieldName;
		}

		private void OnResultChannelNameChanged(object sender, EventArgs e)
		{
			// The validation result is discarded here; only OnResultChannelNameValidating acts on
			// it.
			ValidateResultChannelName();
			StringValue s = new StringValue();
			s.Value = m_tbResultChannel.Text;
			Action.ResultChannel = s;
		}

		private void OnResultChannelNameValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// step name may be changed in the manual integration dialog
			// so don't interfere here
			if( !m_IsManualStep )
				e.Cancel = !ValidateResultChannelName();
		}

		private void OnResultChannelKeyPress(object sender, KeyPressEventArgs e)
		{
			// KeyPress is not raised by programmatic Text changes, so proposals never set this.
			m_ResultChannelEdited = true;
		}

		private void OnBandwidthValueChanged(object sender, EventArgs e)
		{
			// Compared as ints, so reassigning the same bandwidth neither writes nor re-proposes.
			// This is the only path that proposes after setup.
			if (Action.Bandwidth != (int)m_nudBandwidth.Value)
			{
				Action.Bandwidth = (int)m_nudBandwidth.Value;
				NewChannelNameProposal();
			}
		}
		#endregion event handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Only the spectral field control receives the injection; the original channel control
			// gets none here.
			m_SpectralFieldNameControl.Injection = Injection;
		}

		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidating (e);
			// Fails when any child's Validating handler cancels, including the result-name check.
			e.Cancel = ! this.ValidateChildren();
		}

		#region IOriginalChannelHelper members
		public event EventHandler GetActionChannelList;

		public void OnGetChannelList(object sender, EventArgs e)
		{
			// The control passes itself as sender, so the handler can reply through
			// SetChannelList.
			if( GetActionChannelList != null ) 
				GetActionChannelList(this, new EventArgs());
		}

		public List<String> GetControlChannelList()
		{
			List<String> channelList = new List<string>();
			// Returns two entries, the original channel first and then the current result text.
			channelList.Add(m_OriginalChannelControl.OriginalChannel);
			channelList.Add(m_tbResultChannel.Text);
			return channelList;
		}

		public void SetChannelList(List<string> channelList)
		{
			this.OriginalChannelControl.SetChannelList(channelList);
		}
		#endregion IOriginalChannelHelper members

		#region IOriginalSpectralFieldHelper members
		public event EventHandler GetActionSpectralFieldList;

		public void SetSpectralFieldList(List<string> spectralFieldList)
		{
			this.SpectralFieldNameControl.SetSpectralFieldList(spectralFieldList);
		}

		public void OnGetSpectralFieldList(object sender, EventArgs e)
		{
			// Relays the child's request outward; nothing happens when no handler is attached.
			if( GetActionSpectralFieldList != null ) 
				GetActionSpectralFieldList(this, new EventArgs());
		}

		public List<String> GetControlSpectralFieldList()
		{
			// Contains exactly one entry, the selected spectral field name.
			List<String> spectralFieldList = new List<string>();
			spectralFieldList.Add(m_SpectralFieldNameControl.OriginalSpectralFieldName);
			return spectralFieldList;
		}
		#endregion IOriginalSpectralFieldHelper members
	}
}
