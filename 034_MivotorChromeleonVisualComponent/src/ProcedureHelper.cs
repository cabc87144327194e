/*
 * Static entry points for procedure actions, most of them gated by a privilege check. Backup opens
 * a modal form seeded with the procedure's Url. Opening the editor goes through the
 * ProcedureEditorManager singleton. Both calls simply return when the privilege is missing. The
 * type lookup builds a table from each discrete procedure type value to its localized display
 * text.
 */
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	public static class ProcedureHelper
	{
		public static void BackupProcedure(IProcedure procedure, System.Windows.Forms.IWin32Window parent)
		{
			if (procedure == null)
			{
				// A null procedure throws before any privilege check or dialog.
				throw new ArgumentNullException("procedure");
			}

			if (ContainedObjectsHelper.HasItemPrivilege(procedure, "SendEWorkflowToFile"))
			{
                using (var backupProcedureForm = new BackupRestore.UI.BackupProcedureForm())
                {
                    backupProcedureForm.AddBackupItems(new[] { procedure.Url });
                    backupProcedureForm.ShowDialog(parent);
                }
			}
		}

        public static void BackupProcedure(IProcedure procedure)
        {
            // Passes a null owner, so ShowDialog falls back to its default owner handling.
            BackupProcedure(procedure, null);
        }

		public static void InvokeProcedureEditor()
		{
			if (ContainedObjectsHelper.HasUserPrivilege("CreateEWorkflow"))
			{
				ProcedureEditorManager.Instance.ShowEditor();
			}
		}

		public static System.Collections.Generic.Dictionary<string, string> GetLocalizedProcedureTypes()
		{
			var procedureTypes = new System.Collections.Generic.Dictionary<string, string>();

			// CultureInvariant is switched off so that ToString below yields the localized text,
			// not the invariant value.
			var format = new Common.DataTypes.FormatInfo(Chromeleon.Common.DataTypes.FormatInfo.DefaultFormat) { CultureInvariant = false };
			var strType = ProcedureDefaults.FieldTypes["ProcedureProperties"]["Type"] as ITypeString;

			foreach (var value in strType.DiscreteValues)
			{
				var localizedString = strType.ToString(value.Value, format);
				// Keyed by the raw value; Dictionary.Add throws if two discrete values share the
				// same Value.
				procedureTypes.Add(value.Value, localizedString);
			}

			return procedureTypes;
		}
	}
}
