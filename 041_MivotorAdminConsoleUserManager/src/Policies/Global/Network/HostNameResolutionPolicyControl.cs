/*
 * Edits the global host name resolution policy with three radio buttons. LoadSettingsToControls
 * reads the policy through a GlobalPolicies wrapper over CurrentPoliciesSet and checks the
 * matching button. StoreInputTo maps the checked button back to a policy value and writes it
 * through the same kind of wrapper. Every button change raises the settings-changed event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Network
{
	/// <summary>
	/// Panel for editing the global host name resolution policy.
	/// </summary>
	internal class HostNameResolutionPolicyControl : SinglePolicyEditControl
    {
		private IContainer components;
		private Label m_LabelServiceRestartNote;
		private RadioButton m_RadioUseProvided;
		private RadioButton m_RadioUseFQDN;
		private RadioButton m_RadioUseNetBIOS;

		#region Con-/Destructors

        public HostNameResolutionPolicyControl()
        {
            InitializeComponent();
        }

		#endregion


		#region Overrides of BasePolicyEditControl

		protected override void LoadSettingsToControls()
		{
			GlobalPolicies policies = new GlobalPolicies(CurrentPoliciesSet);
			NetworkNamePolicy currentPolicy = policies.NetworkNamePolicy;

			// Each button is set from its own equality test, so if the stored value matches none
			// of the three, all buttons end up unchecked.
			m_RadioUseNetBIOS.Checked = (currentPolicy == NetworkNamePolicy.UseNetBiosNames);
			m_RadioUseFQDN.Checked = (currentPolicy == NetworkNamePolicy.FullyQualified);
			m_RadioUseProvided.Checked = (currentPolicy == NetworkNamePolicy.AsProvided);

			base.LoadSettingsToControls();
		}

		public override bool StoreInputTo(IEditPoliciesContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			PoliciesSet policies = context.CurrentPoliciesSet;

			GlobalPolicies wrapper = new GlobalPolicies(CurrentPoliciesSet);

			wrapper.NetworkNamePolicy = NamePolicy;

			return base.StoreInputTo(context);
		}

		#region Event Handlers

		/// <summary>
		/// Selecting one radio button unchecks the previous one in the same container, so a single
		/// click fires this handler twice.
		/// </summary>
		private void OnNamePolicyChanged(object sender, EventArgs e)
		{
			RaisePolicySettingsChangedEvent();
		}

		#endregion

		#endregion


		#region Private Stuff

		/// <summary>
		/// Checks NetBIOS first, then FQDN, and otherwise returns AsProvided, so a state with no
		/// button checked also reads as AsProvided.
		/// </summary>
		private NetworkNamePolicy NamePolicy
		{
			get
			{
				if (m_RadioUseNetBIOS.Checked)
					return NetworkNamePolicy.UseNetBiosNames;

				if (m_RadioUseFQDN.Checked)
					return NetworkNamePolicy.FullyQualified;

				return NetworkNamePolicy.AsProvided;
			}
		}

		/// <summary>
		/// <see cref="Control.Dispose(bool)"/>
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HostNameResolutionPolicyControl));
			m_LabelServiceRestartNote = new Label();
			m_RadioUseProvided = new RadioButton();
			m_RadioUseFQDN = new RadioButton();
			m_RadioUseNetBIOS = new RadioButton();
			SuspendLayout();
			// 
			// m_LabelServiceRestartNote
			// 
			resources.ApplyResources(m_LabelServiceRestartNote, "m_LabelServiceRestartNote");
			m_LabelServiceRestartNote.Name = "m_LabelServiceRestartNote";
			// 
			// m_RadioUseProvided
			// 
			resources.ApplyResources(m_RadioUseProvided, "m_RadioUseProvided");
			m_RadioUseProvided.Name = "m_RadioUseProvided";
			m_RadioUseProvided.TabStop = true;
			m_RadioUseProvided.UseVisualStyleBackColor = true;
			m_RadioUseProvided.CheckedChanged += new EventHandler(OnNamePolicyChanged);
			// 
			// m_RadioUseFQDN
			// 
			resources.ApplyResources(m_RadioUseFQDN, "m_RadioUseFQDN");
			m_RadioUseFQDN.Name = "m_RadioUseFQDN";
			m_RadioUseFQDN.TabStop = true;
			m_RadioUseFQDN.UseVisualStyleBackColor = true;
			m_RadioUseFQDN.CheckedChanged += new EventHandler(OnNamePolicyChanged);
			// 
			// m_RadioUseNetBIOS
			// 
			resources.ApplyResources(m_RadioUseNetBIOS, "m_RadioUseNetBIOS");
			m_RadioUseNetBIOS.Name = "m_RadioUseNetBIOS";
			m_RadioUseNetBIOS.TabStop = true;
			m_RadioUseNetBIOS.UseVisualStyleBackColor = true;
			m_RadioUseNetBIOS.CheckedChanged += new EventHandler(OnNamePolicyChanged);
			// 
			// HostNameResolutionPolicyControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_LabelServiceRestartNote);
			Controls.Add(m_RadioUseProvided);
			Controls.Add(m_RadioUseFQDN);
			Controls.Add(m_RadioUseNetBIOS);
			Name = "HostNameResolutionPolicyControl";
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
