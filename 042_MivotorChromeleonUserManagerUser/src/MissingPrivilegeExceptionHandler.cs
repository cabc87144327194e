/*
 * Extension methods that report missing privileges in a modal dialog, for a single exception or a
 * multi-exception, each with or without an owner form. Every method creates the dialog, sets the
 * owner when one is given, fills the exception list, shows the dialog and disposes it when it
 * closes. A single exception is wrapped in a one-element list, so the dialog always receives a
 * list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.UserManager.UserInterface
{
    public static class MissingPrivilegeExceptionHandler
    {
        public static void ReportMissingPrivilege(this MissingPrivilegeException missingPrivilege)
        {
            using (var missingPrivilegeExceptionHandlerDialog = new MissingPrivilegeExceptionHandlerDialog())
            {
                missingPrivilegeExceptionHandlerDialog.MissingPrivilegeExceptionList =
                    new List<MissingPrivilegeException> {missingPrivilege};
                missingPrivilegeExceptionHandlerDialog.ShowDialog();
            }
        }


        /// <summary>
        /// The owner is set before ShowDialog, so the dialog opens as owned by that form rather
        /// than without an owner.
        /// </summary>
        public static void ReportMissingPrivilege(this MissingPrivilegeException missingPrivilege, Form owner)
        {
            using (var missingPrivilegeExceptionHandlerDialog = new MissingPrivilegeExceptionHandlerDialog())
            {
                missingPrivilegeExceptionHandlerDialog.Owner = owner;
                missingPrivilegeExceptionHandlerDialog.MissingPrivilegeExceptionList =
                    new List<MissingPrivilegeException> {missingPrivilege};
                missingPrivilegeExceptionHandlerDialog.ShowDialog();
            }
        }

        /// <summary>
        /// The multi-exception's list is handed to the dialog as it stands, with no new list built
        /// here.
        /// </summary>
        public static void ReportMissingPrivileges(this MissingPrivilegeMultiException missingPrivilegeCollection)
        {
            using (var missingPrivilegeExceptionHandlerDialog = new MissingPrivilegeExceptionHandlerDialog())
            {
                missingPrivilegeExceptionHandlerDialog.MissingPrivilegeExceptionList =
                    missingPrivilegeCollection.MissingPrivilegeExceptionList;
                missingPrivilegeExceptionHandlerDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same as the owner-less overload apart from assigning the owner form before the dialog is
        /// shown.
        /// </summary>
        public static void ReportMissingPrivileges(this MissingPrivilegeMultiException missingPrivilegeCollection,
            Form owner)
        {
            using (var missingPrivilegeExceptionHandlerDialog = new MissingPrivilegeExceptionHandlerDialog())
            {
                missingPrivilegeExceptionHandlerDialog.Owner = owner;
                missingPrivilegeExceptionHandlerDialog.MissingPrivilegeExceptionList =
                    missingPrivilegeCollection.MissingPrivilegeExceptionList;
                missingPrivilegeExceptionHandlerDialog.ShowDialog();
            }
        }
    }
}
