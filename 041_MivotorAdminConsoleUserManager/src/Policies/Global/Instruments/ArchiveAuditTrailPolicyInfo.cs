/*
 * Describes the global policy for archiving instrument audit trails to the policy editor. It names
 * the records the policy covers, its help topic, the privilege it needs and the edit control to
 * show. It also provides a change check, summary lines and HTML and XML report output. Every
 * method reads settings through a GlobalPolicies built over one of the context's policy sets. The
 * change check and the summary treat location, delete flag and persist time as nested, so each
 * matters only when the setting above it is on.
 */
namespace Mivotor.AdminConsole.UserManager.Policies.Global.Instruments
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	using Mivotor.AdminConsole.UserManager.Common;
	using Mivotor.AdminConsole.UserManager.Policies.Common;
	using Mivotor.Chromeleon.Common.Report;
	using Mivotor.Chromeleon.Common.UserManagement.Core;
	using Mivotor.Chromeleon.Common.UserManagement.Data;
	using Mivotor.Chromeleon.Help;

	class ArchiveAuditTrailPolicyInfo : PolicyEditorInfo
	{
		#region Initialization

		public ArchiveAuditTrailPolicyInfo()
		{
			Name = PoliciesResources.GLOBAL_POLICY_NAME_INSTRUMENT_AUDIT_TRAILS;

			// The three record paths grouped under this policy; the org unit override flag gets
			// its own record name below rather than being part of this list.
			AddRecordSetNames( "Instrument/AuditTrails/Archive",
							   "Instrument/AuditTrails/ArchiveLocation",
							   "Instrument/AuditTrails/PersistTime" );

			// Record name used for this policy's org unit override flag, which the change check
			// and reports read separately from the settings.
			AllowForOrgUnitsPolicySetRecordName = "Instrument/AuditTrails/Override";
		}

		#endregion

		#region Public properties

		public override HelpTopicId HelpTopic
		{
			get { return HelpTopicId.GlobalPol_InstrumentAuditTrails; }
		}

		public override string PrivilegedActionId
		{
			get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.InstrumentAuditTrails; }
		}

		#endregion

		#region Public methods

		public override SinglePolicyEditControl CreateEditControl()
		{
			return new ArchiveAuditTrailPolicyControl();
		}

		/// <summary>
		/// Compares the settings in dependency order and returns true at the first difference. A
		/// setting hidden by a switched-off parent is ignored, so with archiving off in both sets a
		/// changed location or persist time still yields false.
		/// </summary>
		public override bool HasSomethingChanged( IEditPoliciesContext context )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			var originalPolicies = new GlobalPolicies( context.OriginalPoliciesSet );
			var currentPolicies = new GlobalPolicies( context.CurrentPoliciesSet );

			if( originalPolicies.ArchiveAuditTrails != currentPolicies.ArchiveAuditTrails )
				return true;

			if( originalPolicies.OrgUnitsCanOverrideArchiveAuditTrails != currentPolicies.OrgUnitsCanOverrideArchiveAuditTrails )
				return true;

			// Otherwise the remaining settings do not apply.
			if( currentPolicies.ArchiveAuditTrails == false )
				return false;

			if( originalPolicies.ArchiveAuditTrailsLocation != currentPolicies.ArchiveAuditTrailsLocation )
				return true;

			// Once the next check passes, this equals the current delete flag, so it decides
			// whether the persist time is compared; with delete off in both sets the method
			// returns false before looking at the persist time.
			bool wasDelete = originalPolicies.DeleteAuditTrails;
			if( currentPolicies.DeleteAuditTrails != wasDelete )
				return true;

			// if not delete, the other settings don't apply
			if( wasDelete == false )
				return false;

			// Compared with Equals rather than !=, so the persist time type's own equality decides
			// what counts as a change.
			if( !currentPolicies.AuditTrailPersistTime.Equals( originalPolicies.AuditTrailPersistTime ) )
				return true;

			return false;
		}

		/// <summary>
		/// After the base call, builds the summary: a single "No" line when archiving is off,
		/// otherwise the location text plus a delete-after line only when deleting is on.
		/// </summary>
		public override void UpdateInfoText( PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet )
		{
			base.UpdateInfoText( listBoxItem, policiesSet );

			var gp = new GlobalPolicies( policiesSet );

			var lines = new List<string>();
			if( !gp.ArchiveAuditTrails )
				lines.Add( "Archive Audit Trails: No" );
			else
			{
				lines.Add( "Archive Audit Trails: " + EditControlBase.UriToString( gp.ArchiveAuditTrailsLocation ) );
				if( gp.DeleteAuditTrails )
				{
					lines.Add( "Delete after " + gp.AuditTrailPersistTime );
				}
			}

			listBoxItem.InfoTextLines = lines;
		}

		public override void AddToHtmlReport( IEditPoliciesContext context, HtmlNode htmlNode )
		{
			// The common org unit reports its own set. Any other org unit reports its current set
			// only when both the common org unit and it allow overriding; for example, common flag
			// true but org unit flag false reports the common set with "use global settings" Yes.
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
				htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useOrgUnitPolicies );
			}

			htmlNode.AddLabelAndValue_EnabledDisabled( PoliciesResources.HTML_ARCHIVE_INSTRUMENT_AUDIT_TRAILS,
													   policies.ArchiveAuditTrails );
			// Location and delete rows are written only when archiving is enabled.
			if( policies.ArchiveAuditTrails )
			{
				htmlNode.AddLabelAndValue( PoliciesResources.HTML_ARCHIVE_INSTRUMENT_AUDIT_TRAIL_LOCATION,
										   policies.ArchiveAuditTrailsLocation );

				string deleteText = policies.DeleteAuditTrails
										? string.Format( PoliciesResources.HTML_ARCHIVE_INSTRUMENT_AUDIT_TRAIL_DELETE_OLDER_THAN,
														 policies.AuditTrailPersistTime )
										: ReportResources.No;

				htmlNode.AddLabelAndValue( PoliciesResources.HTML_ARCHIVE_INSTRUMENT_AUDIT_TRAIL_DELETE, deleteText );
			}

			// Only the common org unit gets the row saying whether org units may have separate
			// policies.
			if( isCommonOrgUnit )
			{
				htmlNode.AddLabelAndValue_YesNo( PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS,
												 CommonOrgUnitOverrideFlag( context ) );
			}
		}

		/// <summary>
		/// Picks the set the same way as the HTML report, but writes every value, location and
		/// persist time included, whether or not archiving is on, under a shared InstrumentPolicies
		/// node.
		/// </summary>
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

			XmlNode instrumentNode = ReportHelper.FindOrAddNode( xmlNode, "InstrumentPolicies" );

			ReportHelper.AddYesNoNode( instrumentNode, "ArchiveAuditTrails", policies.ArchiveAuditTrails );
			ReportHelper.AddNode( instrumentNode, "ArchiveAuditTrailsLocation", policies.ArchiveAuditTrailsLocation );
			ReportHelper.AddNode( instrumentNode, "AuditTrailPersistTime", policies.AuditTrailPersistTime );
			ReportHelper.AddYesNoNode( instrumentNode, "DeleteAuditTrails", policies.DeleteAuditTrails );
			// Taken from the org unit flag even when the common org unit is being reported.
			ReportHelper.AddYesNoNode( instrumentNode, "AllowOverrideArchiveAuditTrails", OrgUnitOverrideFlag( context ) );
		}
		#endregion
	}
}
