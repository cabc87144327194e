using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;

namespace Mivotor.Chromeleon.UserManager.UserInterface.GlobalPoliciesAuditTrail
{
	/// <summary>
	/// Visualizer for the audit trail of the global user management settings.
	/// </summary>
	class GlobalPoliciesVisualizer : AuditTrailVisualizer
	{
		/// <summary>
		/// This is a lazily created, per-instance cache from raw operation name to localized text.
		/// Entries are never evicted, and the culture in effect on first lookup stays cached for
		/// this instance.
		/// </summary>
		private Dictionary<string, string> m_LocalizedOperationNames;

		/// <summary>
		/// Gets the localized value of the specified resource.
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="fallbackText"></param>
		/// <returns></returns>
		public static string GetResourceString(string resourceName, string fallbackText)
		{
			// A missing resource yields the fallback text, so an operation with no translation
			// shows its raw key.
			string text = GlobalPoliciesAuditTrailResources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture);
			if (text == null)
			{
				text = fallbackText;
			}
			return text;
		}

		private string GetOperationActionName(string action)
		{
			// Null and empty operations give an empty string. They are not cached and no "NAME_"
			// lookup is made.
			if (string.IsNullOrEmpty(action)) return string.Empty;

			if (m_LocalizedOperationNames == null)
			{
				m_LocalizedOperationNames = new Dictionary<string, string>();
			}

			string name;
			if (!m_LocalizedOperationNames.TryGetValue(action, out name))
			{
				// The resource key is "NAME_" plus the operation; for example, "Logoff" looks up
				// "NAME_Logoff" and shows "Logoff" if that key is absent.
				name = GetResourceString("NAME_" + action, action);
				m_LocalizedOperationNames[action] = name;
			}

			return name;
		}

		/// <summary>
		/// Get the text for the specified column.
		/// </summary>
		/// <param name="slot">The audit trail slot object containing the information for all columns.</param>
		/// <param name="record">The audit trail record to fetch the information for from <paramref name="slot"/>.</param>
		/// <param name="columnId">The ID of the column whose text value is to be returned.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="slot"/>, <paramref name="record"/>, or <paramref name="columnId"/> is null.</exception>
		/// <returns>The column text value for the specified column.</returns>
		public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			if (columnId == null)
			{
				throw new ArgumentNullException("columnId");
			}

			switch (columnId)
			{
				case "operation":
					return this.GetOperationActionName(record.Operation);
				case "category":
					// Every record from this visualizer is shown in the global-policies category,
					// whatever its operation.
					return GlobalPoliciesAuditTrailResources.CATEGORY_GLOBAL_POLICIES;
				default:
					// The base class will also cover the username.
					return base.GetColumnValue(slot, record, columnId);
			}
		}

		/// <summary>
		/// Gets the details of the specified <paramref name="record"/> in the specified <paramref name="slot"/>.
		/// </summary>
		/// <param name="slot"></param>
		/// <param name="record"></param>
		/// <returns></returns>
		public override IDetailsPair GetDetails(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
		{
			IDetailsPair details = base.GetDetails(slot, record);
			if (details == null)
			{
				return null;
			}

			// With createIfNotExists and tryParents both true, the set falls back through parent
			// cultures to the neutral resources. Its entries are handed directly to the tree
			// localizer.
			var resourceSet = GlobalPoliciesAuditTrailResources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
			var entries = resourceSet.OfType<DictionaryEntry>().ToList();
			
			// Localize the settings details in the old and new version.
			IBaseNodeTreeUtils.LocalizeIBaseNodeTree(entries, details.OriginalVersion);
			// Both versions are localized in place with the same entries, so the old and new
			// values show matching names.
			IBaseNodeTreeUtils.LocalizeIBaseNodeTree(entries, details.ChangedVersion);
			return details;
		}

		/// <summary>
		/// Gets the image associated with the specified column.
		/// </summary>
		/// <param name="slot">The audit trail slot object containing the information for all columns.</param>
		/// <param name="record">The audit trail record to fetch the information for from <paramref name="slot"/>.</param>
		/// <param name="columnId">The ID of the column whose text value is to be returned.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="slot"/>, <paramref name="record"/>, or <paramref name="columnId"/> is null.</exception>
		/// <returns>The column image for the specified column, or <i>null</i> if there is no image for that column.</returns>
		public override Image GetColumnImage(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			if (columnId == null)
			{
				throw new ArgumentNullException("columnId");
			}

			if (columnId == "operation")
			{
				// Every operation gets the same image, whatever its name.
				return UserManagementImages.GlobalPoliciesImage_16x16;
			}
			return base.GetColumnImage(slot, record, columnId);
		}
	}
}
