/*
 * Binds an ExtractFrom3DAction to a form. The parameterless constructor supplies a new action;
 * SetUpControl copies the action's spectral field name, bandwidth, scan value, interpolation flag
 * and result channel into the editors, and each editor's change handler writes its value straight
 * back to the action. Changing the wavelength proposes a result channel name from a resource
 * format, but only until the user types in the result box. Spectral field lists are fetched by
 * relaying the child control's request through GetActionSpectralFieldList, whose handler can
 * answer with SetSpectralFieldList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	public sealed partial class ExtractFrom3DControl : ChannelActionControl, IOriginalSpectralFieldHelper
	{
		/// <summary>
		/// Set by the first key press in the result box and never cleared, so from then on
		/// NewChannelNameProposal leaves the name alone.
		/// </summary>
		private bool m_ResultChannelEdited = false;
		
		#region construction/destruction
		public ExtractFrom3DControl() : base(new ExtractFrom3DAction(), true)
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			SetUpControl();
		}

		public ExtractFrom3DControl(IRCAction baseAction) : base(baseAction, false)
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			SetUpControl();
		}
		#endregion construction/destruction

		#region properties
		/// <summary>
		/// Uses an "as" cast, so it is null unless the base holds an ExtractFrom3DAction; the
		/// handlers use it without a null check.
		/// </summary>
		public ExtractFrom3DAction Action
		{
			get{ return m_Action as ExtractFrom3DAction; }
		}

		public SpectralFieldNameControl SpectralFieldNameControl
		{
			get { return m_SpectralFieldNameControl; }
		}

		/// <summary>
		/// Set-only; it narrows the wavelength editor, whose designer maximum is 1000.
		/// </summary>
		public int ScanMin
		{ set { m_nudWavelength.Minimum = value;  } }

		public int ScanMax
		{ set { m_nudWavelength.Maximum = value; } }
		#endregion properties

		#region methods
		/// <summary>
		/// Bandwidth's minimum is lowered to -1 before the stored value is assigned, so -1 can be
		/// shown. Math.Max keeps the designer's 1000. Assigning the values fires the change
		/// handlers, which write back the same values. The wavelength handler sees no difference,
		/// so no name is proposed.
		/// </summary>
		private void SetUpControl()
		{
			ResultChannelTextBox = m_tbResultChannel;
			m_SpectralFieldNameControl.IsManualStep = m_IsManualStep;
			m_SpectralFieldNameControl.OriginalSpectralFieldName = Action.SpectralFieldName;
			m_nudBandwidth.Minimum = -1;
			m_nudBandwidth.Maximum = Math.Max(m_nudBandwidth.Maximum, 999);
			m_nudBandwidth.Value = Action.Bandwidth;

			m_nudWavelength.Value = Action.ScanValue;
			m_chkInterpolation.Checked = Action.UseInterpolation;
			// Setting Text raises TextChanged whenever the text differs, which validates the name
			// and stores a fresh StringValue in the action.
			m_tbResultChannel.Text = Action.ResultChannel;
			m_SpectralFieldNameControl.GetSpectralFieldList +=
				new EventHandler(this.OnGetSpectralFieldList);
		}

		/// <summary>
		/// Example: a wavelength of 254 is passed as the format argument. Setting Text
		/// programmatically raises TextChanged but not KeyPress, so a proposal never marks the box
		/// as edited.
		/// </summary>
		private void NewChannelNameProposal()
		{
			// don't overide the user's changes
			if(! m_ResultChannelEdited )
			{
				string Name = String.Format(CultureInfo.CurrentCulture,
					Resources.Extract3DResultChannel, m_nudWavelength.Value);
				m_tbResultChannel.Text = 
					Action.ResultChannel = new StringValue(new TypeString(255, Name));
			}

		}
		#endregion methods

		#region event handlers
		/// <summary>
		/// Mutates the existing SpectralFieldName value rather than replacing the object.
		/// </summary>
		private void OnSpectralFieldNameChanged(object sender, EventArgs e)
		{
			Action.SpectralFieldName.Value = m_SpectralFieldNameControl.OriginalSpectralFieldName;
		}

		/// <summary>
		/// Runs on every text change, including programmatic ones. The validation result is ignored
		/// here and the action gets a default-constructed StringValue holding only the text.
		/// </summary>
		private void OnResultChannelNameChanged(object sender, EventArgs e)
		{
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

		private void OnWavelengthValueChanged(object sender, EventArgs e)
		{
			// Both sides are compared as ints, so the same value written by SetUpControl or OnLoad
			// triggers no proposal.
			if( Action.ScanValue != (int)m_nudWavelength.Value )
			{
				Action.ScanValue = (int)m_nudWavelength.Value;
				NewChannelNameProposal();
			}
		}

		private void OnBandwidthValueChanged(object sender, EventArgs e)
		{
			Action.Bandwidth = (int)m_nudBandwidth.Value;
		}

		private void OnUseInterpolationChanged(object sender, EventArgs e)
		{
			Action.UseInterpolation = m_chkInterpolation.Checked;
		}

		/// <summary>
		/// Fires for any character key, including Backspace, even if the text ends up unchanged.
		/// </summary>
		private void OnResultChannelKeyPress(object sender, KeyPressEventArgs e)
		{
			m_ResultChannelEdited = true;
		}
		#endregion event handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// The injection is handed to the spectral field control only at load, not in
			// SetUpControl.
			m_SpectralFieldNameControl.Injection = Injection;
			m_nudWavelength.Value = Action.ScanValue;
			m_chkInterpolation.Checked = Action.UseInterpolation;

			// A manual step gets a fresh proposal, which the edited flag can still suppress;
			// otherwise the stored name is shown.
			if(m_IsManualStep)
				NewChannelNameProposal();
			else
				m_tbResultChannel.Text = Action.ResultChannel;
		}

		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidating (e);
			// ValidateChildren runs each child's Validating handler, including the result-name
			// check, and any failure cancels.
			e.Cancel = ! this.ValidateChildren();
		}

		#region IOriginalSpectralFieldHelper members

		public event EventHandler GetActionSpectralFieldList;

		public void OnGetSpectralFieldList(object sender, EventArgs e)
		{
			// The request is raised with this control as sender so the handler knows which control
			// to answer.
			if( GetActionSpectralFieldList != null ) 
				GetActionSpectralFieldList(this, new EventArgs());
		}

		public List<String> GetControlSpectralFieldList()
		{
			// Holds exactly one entry: the currently selected spectral field name.
			List<String> spectralFieldList = new List<string>();
			spectralFieldList.Add(m_SpectralFieldNameControl.OriginalSpectralFieldName);
			return spectralFieldList;
		}

		public void SetSpectralFieldList(List<string> spectralFieldList)
		{
			this.SpectralFieldNameControl.SetSpectralFieldList(spectralFieldList);
		}
		#endregion IOriginalSpectralFieldHelper members
	}
}
