using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    public static class DataItemsExtensions
    {
        #region ElectronicSignature
        /// <summary>
        /// Returns true when the transaction holds a pending electronic report together with a
        /// change to an item that cannot coexist with it. An empty transaction, or one without a
        /// report, gives false.
        /// </summary>
        public static bool HasIncompatibleChangesWithElectronicReport(this FrameTransactionContext transactionContext)
        {
            // Copies the modified items so the set is walked twice (search, then check) against
            // one snapshot.
            List<IDataItem> modifiedItems = new List<IDataItem>(transactionContext.AllModifiedDataItems);
            if (modifiedItems.Count == 0)
                return false;

            // Only the first electronic report in the modified set is taken as the pending report;
            // any other report is judged by the loop below like any other item.
            IElectronicReport electronicReport = modifiedItems.FirstOrDefault((e) => e is IElectronicReport) as IElectronicReport;
            if (electronicReport == null)
                return false; // no ESR in transaction

            // Deleting the pending report lifts every restriction, so no other item needs to be
            // examined.
            if (transactionContext.GetOperationType(electronicReport) == DataItemOperationType.Deleted)
                return false; // ESR is deleted - allowed

            foreach (IDataItem each in modifiedItems)
            {
                DataItemOperationType operationType = transactionContext.GetOperationType(each);
                ISequence sequence = each as ISequence;
                if (sequence != null)
                {
                    // Sequences pass only for these four operation types; a created, deleted or
                    // copied sequence falls through and is reported as incompatible.
                    if (operationType == DataItemOperationType.Modified ||
                        operationType == DataItemOperationType.Renamed)
                        continue; // set of sequence into trash (or rename sequence) is allowed
                    if (operationType == DataItemOperationType.ChildrenChanged ||
                        operationType == DataItemOperationType.ModifiedAndChildrenChanged)
                        continue; // injections can be changed inside of a sequence - allowed
                }
                IReportDefinition reportDefiniton = each as IReportDefinition;
                if (reportDefiniton != null)
                {
                    if (operationType == DataItemOperationType.Copied)
                        continue; // it is copied with a new ID (by injection report) - allowed.
                }
                IDataPresentationLayout layout = each as IDataPresentationLayout;
                if (layout != null)
                {
                    if (operationType == DataItemOperationType.Copied)
                        continue; // it is copied with a new ID (by injection report) - allowed.
                }
                IElectronicReport anyEsr = each as IElectronicReport;
                IElectronicInjectionReport eir = each as IElectronicInjectionReport;
                // Any other item fails the check, except electronic injection reports and the
                // report found above; a second, different electronic report also counts as
                // incompatible.
                if (eir == null && anyEsr != electronicReport)
                {
                    return true;    // Changes made to an item which cannot be displaced
                }
            }
            return false;
        }

        /// <summary>
        /// Throws InvalidOperationException with the resource message when the check above fails;
        /// otherwise does nothing.
        /// </summary>
        public static void ThrowIfIncompatibleChangesWithElectronicReport(this FrameTransactionContext dataItems)
        {
            if (DataItemsExtensions.HasIncompatibleChangesWithElectronicReport(dataItems))
                throw new InvalidOperationException(Resources.ERR_CANNOT_SAVE_DATAITEMS_WITH_PENDING_ELECTRONIC_REPORT);
        }
        #endregion ElectronicSignature

        /// <summary>
        /// Concatenates the ids per item without removing duplicates across items, so the same id
        /// may appear several times when several items need it.
        /// </summary>
        public static IList<string> GetPrivilegeIds(this IEnumerable<IDataItem> items)
        {
            List<string> ids = new List<string>();
            foreach (IDataItem item in items)
            {
                ids.AddRange(GetPrivilegeIds(item));
            }
            return ids;
        }

        /// <summary>
        /// Builds the privilege ids needed to save one item. The result holds at most one lock or
        /// unlock id and one operation id; ids are not repeated within one item.
        /// </summary>
        public static IList<string> GetPrivilegeIds(this IDataItem item)
        {
            List<string> ids = new List<string>();
            // add privilege to lock or unlock sequence
            Sequence sequence = item as Sequence;
            if (sequence != null)
            {
                ItemPropertyCategories changedProperties = sequence.ChangedPropertiesCategories;
                // Locking is a flag in the changed categories, so it is tested by masking; other
                // flags may be set alongside it.
                bool isLockChanged = (changedProperties & ItemPropertyCategories.Locked) == ItemPropertyCategories.Locked;
                if (isLockChanged)
                {
                    string lockOrUnlockId = sequence.Locked ? "LockSequence" : "UnlockSequence";
                    if (ids.Contains(lockOrUnlockId) == false)
                    {
                        ids.Add(lockOrUnlockId);
                    }

                    // Just locking a sequences requires just privilege to lock or unlock sequence
                    // No need to check any other since logical it changes only lock information
                    // See issue ChW-19395
                    bool onlyLockChanged = changedProperties == ItemPropertyCategories.Locked;
                    // Equality, not masking: the early return happens only when locking is the
                    // sole changed category, otherwise the operation privilege is added as well.
                    if (onlyLockChanged)
                    {
                        return ids;
                    }
                }
            }
            else
            {
                // Prior to Create Query, the Create Sequence privileged action will be shown and confirmed by the user 
                // The new query item created in UI using InjectionQueryDataItem is temporary in nature as the Query Editor is still in holding mode prior to saving.
                IInjectionQueryDataItem temporaryQuery = item as IInjectionQueryDataItem;
                // A temporary query is treated as a creation and needs only the create-query
                // privilege, even though its operation type may be reported as unknown.
                if (temporaryQuery != null && InjectionQueryHelper.IsTemporaryQuery(temporaryQuery))
                {
                    if ( ids.Contains("CreateQuery") == false)
                    {
                        ids.Add("CreateQuery");
                    }

                    // Currently Create Query only require the single privilege to authorize the transaction 
                    // There is no need to check the other privileges since creation of a query will only involve this operation.
                    return ids;
                }
            }
            string privilegeId;
            switch (DataTransactionContext.GetOperationType(item))
            {
                case DataItemOperationType.Created:
                    privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Create);
                    break;
                case DataItemOperationType.Deleted:
                    privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete);
                    break;
                case DataItemOperationType.Renamed:
                    privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Rename);
                    break;
                case DataItemOperationType.Modified:
                case DataItemOperationType.ChildrenChanged:
                case DataItemOperationType.ModifiedAndChildrenChanged:
                    privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Modify);
                    break;
                case DataItemOperationType.Copied:
                    privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Copy);
                    break;
                default:
                    privilegeId = String.Empty;
                    break;
            }
            // When the operation gives no privilege and the item is in a transaction, the nearest
            // changed ancestor in the same transaction decides; only if none yields an id does the
            // item's own inserted or deleted state choose create, delete or modify.
            if (String.IsNullOrEmpty(privilegeId)&& item.Transaction != null)
            {
                privilegeId = GetParentPrivilegeId(item);
                if (String.IsNullOrEmpty(privilegeId))
                {
                    // Inserted is tested before deleted, so an item both inserted and deleted asks
                    // for the create privilege.
                    if (item.Inserted)
                    {
                        privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Create);
                    }
                    else if (item.Deleted)
                    {
                        privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete);
                    }
                    else
                    {
                        privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Modify);
                    }
                }
            }

            // An empty id means no privilege is required, so nothing is added.
            if (string.IsNullOrEmpty(privilegeId) == false)
            {
                if (ids.Contains(privilegeId) == false)
                {
                    ids.Add(privilegeId);
                }
            }
            return ids;
        }                

        public static IList<string> GetPrivilegedActionIds(this IEnumerable<IDataItem> items)
        {
           List<string> ids = new List<string>();
           foreach (IDataItem item in items)
           {
              ids.AddRange(GetPrivilegedActionIds(item));
           }
           return ids;
        }

        /// <summary>
        /// Maps the operation on a PDF attachment or an injection to a privileged action id; every
        /// other item type or operation gives an empty list.
        /// </summary>
        public static IList<string> GetPrivilegedActionIds(this IDataItem item)
        {
           List<string> ids = new List<string>();
           ItemTypeId itemTypeId = item.GetItemTypeId();
           DataItemOperationType operationType = DataTransactionContext.GetOperationType(item);
           switch (operationType)
           {
              case DataItemOperationType.Created:
                 if (itemTypeId == ItemTypeId.AssociatedFile)
                 {
                    ids.Add(Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.Attachment.Add);
                 }
                  break;
              case DataItemOperationType.Modified:
                  if (itemTypeId == ItemTypeId.Injection)
                  {
                      ids.Add(Common.UserManagement.Core.PrivilegedActions.Injection.Modify);
                  }
                  break;
              case DataItemOperationType.Deleted:
                 if (itemTypeId == ItemTypeId.AssociatedFile)
                 {
                   ids.Add(Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.Attachment.Delete);
                 }
                 else if (itemTypeId == ItemTypeId.Injection)
                 {
                   ids.Add(Common.UserManagement.Core.PrivilegedActions.Injection.Delete);
                 }
                 break;
              case DataItemOperationType.Renamed:
                 if (itemTypeId == ItemTypeId.AssociatedFile)
                 {
                   ids.Add(Common.UserManagement.Core.PrivilegedActions.Attachment.Rename);
                 }
                  else if (itemTypeId == ItemTypeId.Injection)
                  {
                      ids.Add(Common.UserManagement.Core.PrivilegedActions.Injection.Modify);
                  }
                  break;
               // Copying an injection is checked as creating an injection, and renaming one as
               // modifying it.
               case DataItemOperationType.Copied:
                 if (itemTypeId == ItemTypeId.AssociatedFile)
                 {
                    ids.Add(Common.UserManagement.Core.PrivilegedActions.Attachment.Copy);
                  }
                  else if (itemTypeId == ItemTypeId.Injection)
                  {
                      ids.Add(Common.UserManagement.Core.PrivilegedActions.Injection.Create);
                  }
                  break;
           }
           return ids;
        }

        /// <summary>
        /// Walks up the parents while they belong to the same transaction as the item and returns
        /// the first non-empty privilege id; unchanged or other operations fall back to modify.
        /// Returns an empty string when no such parent yields one.
        /// </summary>
        private static string GetParentPrivilegeId(IDataItem item)
        {
            IDataItem parent = item.Parent;
            // Stops at the first parent outside the item's transaction, so an ancestor above a gap
            // is never consulted.
            while (parent != null && parent.Transaction != null && parent.Transaction == item.Transaction)
            {
                String id;
                switch (DataTransactionContext.GetOperationType(parent))
                {
                    case (DataItemOperationType.Created):
                        id = AccessCheck.GetPrivilegeId(parent, AccessCheck.PrivilegedOperation.Create);
                        break;
                    case (DataItemOperationType.Copied):
                        id = AccessCheck.GetPrivilegeId(parent, AccessCheck.PrivilegedOperation.Copy);
                        break;
                    case (DataItemOperationType.Deleted):
                        id = AccessCheck.GetPrivilegeId(parent, AccessCheck.PrivilegedOperation.Delete);
                        break;
                    case (DataItemOperationType.Renamed):
                        id = AccessCheck.GetPrivilegeId(parent, AccessCheck.PrivilegedOperation.Rename);
                        break;
                    default:
                        id = AccessCheck.GetPrivilegeId(parent, AccessCheck.PrivilegedOperation.Modify);
                        break;
                }
                if (!String.IsNullOrEmpty(id))
                    return id;
                parent = parent.Parent;
            }
            return String.Empty;
        }

        /// <summary>
        /// Checks the privileges of a given context.
        /// Verify if the current user can save the set of items stored in the context
        /// </summary>
        /// <param name="context"></param>
        /// Throws when the check fails.
        internal static void CheckPrivileges(this FrameTransactionContext context, IEnumerable<IDataItem> items)
        {
            // Passing a null destination makes each privilege be checked against the item itself.
            context.CheckPrivileges(items, null);
        }
         
        /// <summary>
        /// Checks the privileges of a given context.
        /// Prevent unauthorized operations from happening in the first place during FrameTransactionContext.Save.
        /// Throws when the check fails.
        /// </summary>
        /// <param name="context">context to check</param>
        /// <param name="items">items</param>
        /// <param name="destination">destination to check the Create/Rename privilege,or null to use the default behavior</param>
        internal static void CheckPrivileges(this FrameTransactionContext context, IEnumerable<IDataItem> items, IFolder destination)
        {
            // Collects every missing privilege so the user sees all of them at once rather than
            // only the first failure.
            MissingPrivilegeMultiException missingPrivilegeMultiException =new MissingPrivilegeMultiException();
            foreach (IDataItem item in items)
            {
                // Items without a transaction entry in the context are skipped without any check.
                if (context.ItemTransactions.ContainsKey(item))
                {
                    try
                    {
                        CheckPrivileges(context.ItemTransactions[item],item, destination);
                    }
                    catch (MissingPrivilegeException ex)
                    {
                        missingPrivilegeMultiException.Add(ex);
                    }
                }
            }
            if (missingPrivilegeMultiException.MissingPrivilegeExceptionList.Count > 0)
            {
                throw missingPrivilegeMultiException;
            }
        }

        /// <summary>
        /// Checks each privilege needed for the transaction's operation on the item and throws
        /// MissingPrivilegeException from the access check when one is missing.
        /// </summary>
        internal static void CheckPrivileges(this FrameTransaction ft, IDataItem item, IFolder destination)
        {
            DataItemOperationType operationType = ft.OperationType;
            IInjectionQueryDataItem temporaryQuery = item as IInjectionQueryDataItem;
            // A temporary query has no recorded operation, so it is checked as a creation.
            if(operationType == DataItemOperationType.Unknown)
            {
               // The new query item created in UI using InjectionQueryDataItem is temporary in nature as the Query Editor is still in holding mode prior to saving.
               if (temporaryQuery != null && InjectionQueryHelper.IsTemporaryQuery(temporaryQuery))
               {
                  operationType = DataItemOperationType.Created;
               }
            }
            List<string> privilegeIds = new List<string>();
           switch (operationType)
           {
               case DataItemOperationType.Created:
                  IInjection inj = item as IInjection;
                  if (inj != null)
                  {
                     // Creating an injection uses a dedicated privilege id that depends on the
                     // injection, not the generic create id.
                     privilegeIds.Add(AccessCheck.GetCreateInjectionPrivilegeId(inj));
                  }
                  else
                  {
                     privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Create));
                  }
                   break;
               case DataItemOperationType.Deleted:
                   // Casts to DataItem, so every deleted item must be a DataItem or an
                   // InvalidCastException is thrown.
                   if ((((DataItem)item).OldParent is IInjection)
                          && (item.GetItemTypeId() == ItemTypeId.CalculationStep))
                   {
                       //WFE and Injection Report inherit from IInjection, this means the getter has a side effect in case of WFE as the child of Injection Report
                       //So, we should not request the Creating Injection Privilege when deleting WFE children 
                       //because deleting a IInjection is not allowed. (ChW-30466)
                       //ignore permission check for deleting WFE
                   }
                   else
                   {
                       // Allow the privilege for removal of the Injection from a Processing Method Fixed Injection
                       IInjection injection = item as IInjection;
                       // An injection whose old parent was a processing method is removed without
                       // the delete privilege.
                       if (injection == null || !WasUsedAsFixedInjectionInProcessingMethod(injection))
                       {
                           privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete));
                       }
                   }
                   break;
               case DataItemOperationType.Renamed:
                   // A rename that also carries a modification needs both privileges; the modified
                   // case below adds the rename privilege in the same way, so both orders give the
                   // same pair.
                   privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Rename));
                   // according to ChW_18296, changing caption may change content => require privilege for changing data
                   if(ft.HasOperationType(DataItemOperationType.Modified))
                       privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Modify));
                   break;
               case DataItemOperationType.Modified:
                   privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Modify));
                   // according to ChW_18296, changing caption may change content => require privilege for changing data
                   if(ft.HasOperationType(DataItemOperationType.Renamed))
                       privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Rename));
                   break;
               // Changes to children are checked as a modification of this item.
               case DataItemOperationType.ChildrenChanged:
               case DataItemOperationType.ModifiedAndChildrenChanged:
                   privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Modify));
                   break;
               case DataItemOperationType.Copied:
                   privilegeIds.Add(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Copy));
                   break;             
           }

            foreach (string privilegeId in privilegeIds)
            {
                if (string.IsNullOrEmpty(privilegeId) == false)
                {
                    // A given destination replaces the item as the target of every privilege
                    // check, not only create and rename.
                    if (destination == null)
                    {
                        AccessCheck.CheckPrivilege((IDataItem) item, privilegeId);
                    }
                    else
                    {
                        AccessCheck.CheckPrivilege(destination, privilegeId);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the injection's previous parent was a processing method; null gives
        /// false.
        /// </summary>
        private static bool WasUsedAsFixedInjectionInProcessingMethod(IInjection inj)
        {
            if (inj != null)
            {
                // Casts to DataItem to reach the old parent, so an injection of another type
                // throws InvalidCastException.
                DataItem dataItem = (DataItem)inj;
                return (dataItem.OldParent is IProcessingMethod);
            }
            return false;
        }
    }
}
