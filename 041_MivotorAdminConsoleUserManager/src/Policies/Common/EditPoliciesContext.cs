/*
 * Declares a four-value outcome type and a read-only context interface giving an org unit id,
 * policy editor info, three policy sets and server information.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    internal enum ConfirmChangesResult
    {
        NothingToConfirm,
        Confirmed,
        Reverted,
        Cancelled
    }

    /// <summary>
    /// Every member is a getter, so callers can read these values but never set them through this
    /// interface.
    /// </summary>
    internal interface IEditPoliciesContext
    {
        Guid OrgUnitId { get; }
        IEnumerable< PolicyEditorInfo > AllPoliciesInfo { get; }
        PoliciesSet CurrentPoliciesSet { get; }
        PoliciesSet OriginalPoliciesSet { get; }
        PoliciesSet CommonPoliciesSet { get; }
        UserServerInfo ServerInfo { get; }
        bool OrgUnitsEnabled { get; }
    }
}
