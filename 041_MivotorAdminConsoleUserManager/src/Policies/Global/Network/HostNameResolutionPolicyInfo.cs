/*
 * Describes the global host name resolution policy to the policy editor through its single record,
 * help topic, privilege and edit control, plus HTML and XML reports and a change check. Both
 * reports choose which settings to show the same way. The common org unit uses the common set. Any
 * other org unit uses its current set only when both the common org unit's and its own override
 * flags are set. The change check looks only at the whole name policy value and the override flag.
 */
namespace Mivotor.AdminConsole.UserManager.Policies.Global.Network
{
	using System;
	using System.Xml;

	using Mivotor.AdminConsole.UserManager.Common;
	using Mivotor.AdminConsole.UserManager.Policies.Common;
	using Mivotor.Chromeleon.Common.Report;
	using Mivotor.Chromeleon.Common.UserManagement.Core;
	using Mivotor.Chromeleon.Common.UserManagement.Data;
	using Mivotor.Chromeleon.Help;

	class HostNameResolutionPolicyInfo : PolicyEditorInfo
	{
		#region Initialization

		public HostNameResolutionPolicyInfo()
		{
			Name = PoliciesResources.GLOBAL_POLICY_NAME_HOST_NAME_RESOLUTION;

			AddRecordSetNames( "Network/NamePolicy" );

			AllowForOrgUnitsPolicySetRecordName = "Network/NamePolicy/Override";
		}

		#endregion

		#region Public properties

		public override HelpTopicId HelpTopic
		{
			get { return HelpTopicId.GlobalPol_HostNameResolution; }
		}

		public override string PrivilegedActionId
		{
			get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.HostNameResolution; }
		}

		#endregion

		#region Public methods

		public override SinglePolicyEditControl CreateEditControl()
		{
			return new HostNameResolutionPolicyControl();
		}

		public override void AddToHtmlReport( IEditPoliciesContext context, HtmlNode htmlNode )
		{
			bool isCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			GlobalPolicies policies;
			if( isCommonOrgUnit )
			{
				policies = new GlobalPolicies( context.CommonPoliciesSet );
			}
			else
			{
				// Both flags must be true to show the org unit's own values; if either is false
				// the common set is reported and "use global settings" reads Yes.
				bool commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag( context );
				bool orgUnitOverrideFlag = OrgUnitOverrideFlag( context );
				bool useOrgUnitPolicies = commonOrgUnitOverrideFlag && orgUnitOverrideFlag;
				policies = new GlobalPolicies( useOrgUnitPolicies
					? context.CurrentPoliciesSet
					: context.CommonPoliciesSet );
				htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useOrgUnitPolicies );
			}

			// This row is derived from the other two: with NetBIOS and fully qualified names both
			// off it reads Yes, and with either one on it reads No.
			htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_USE_NAMES_PROVIDED_BY_WORKSTATIONS,
											 !policies.UseNetBiosNames && !policies.UseFullyQualifiedNames );
			htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_ALWAYS_USE_NETBIOS_NAMES, policies.UseNetBiosNames );
			htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_ALWAYS_USE_FULLY_QUALIFIED_NAMES,
											 policies.UseFullyQualifiedNames );

			// The separate-policies row appears only for the common org unit.
			if( isCommonOrgUnit )
			{
				htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS,
												 CommonOrgUnitOverrideFlag( context ) );
			}
		}

		public override void AddToXmlReport( IEditPoliciesContext context, XmlNode xmlNode )
		{
			bool isCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			GlobalPolicies policies;
			if( isCommonOrgUnit )
			{
				policies = new GlobalPolicies( context.CommonPoliciesSet );
			}
			else
			{
				bool commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag( context );
				bool orgUnitOverrideFlag = OrgUnitOverrideFlag( context );
				bool useOrgUnitPolicies = commonOrgUnitOverrideFlag && orgUnitOverrideFlag;
				policies = new GlobalPolicies( useOrgUnitPolicies
					? context.CurrentPoliciesSet
					: context.CommonPoliciesSet );
			}

			// XML writes only the two name flags; the workstation-names choice shows up as both
			// being No.
			XmlNode netWorkNode = ReportHelper.FindOrAddNode( xmlNode, "NetworkPolicies" );
			ReportHelper.AddYesNoNode( netWorkNode, "UseNetBiosNames", policies.UseNetBiosNames );
			ReportHelper.AddYesNoNode( netWorkNode, "UseFullyQualifiedNames", policies.UseFullyQualifiedNames );
			// Taken from the org unit flag, also when the common org unit is reported.
			ReportHelper.AddYesNoNode( netWorkNode, "AllowOverrideNetworkPolicies", OrgUnitOverrideFlag( context ) );
		}

		/// <summary>
		/// Returns true if the name policy value or the override flag differs between the original
		/// and current sets. The NetBIOS and fully qualified flags are not compared on their own
		/// here.
		/// </summary>
		public override bool HasSomethingChanged( IEditPoliciesContext context )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			var originalPolicies = new GlobalPolicies( context.OriginalPoliciesSet );
			var currentPolicies = new GlobalPolicies( context.CurrentPoliciesSet );

			if( originalPolicies.NetworkNamePolicy != currentPolicies.NetworkNamePolicy )
				return true;

			if( originalPolicies.OrgUnitsCanOverrideNetworkNamePolicy != currentPolicies.OrgUnitsCanOverrideNetworkNamePolicy )
				return true;

			return false;
		}

		#endregion
	}
}
