/*
 * Works out the parent-child relation types that link a child type to this object's run-time
 * interface, picks which items in a batch the database reports as changed since this process last
 * saw them, and builds the description and details pairs used as audit trail entries when an item
 * is saved. FilterForChanges asks the connection adapter for every item's last transaction number
 * in one call and compares it with the number each item holds. CreateSaveAuditTrailEntryDetails
 * branches on the operation and, for creations, on the copy options and the original URL. The
 * explicit IObject members report no roles, identities or members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;

using Mivotor.Chromeleon.Common.UserManagement.Data;

using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.Data
{
    public abstract partial class DataItem : IDataItem, INotifyPropertyChanged, ICmSerializable, ICacheable, IObject
    {
        /// <summary>
        /// Returns the parent-child relation types that apply to (the run-time type of) this object.
        /// </summary>
        /// <param name="childType">the children of interest</param>
        /// <returns>the relation types that apply</returns>
        public IEnumerable<ParentChildRelationType> GetParentChildRelationTypes(Type childType)
        {
            // This is an iterator, so the null check and its exception only run when enumeration
            // starts, not when the method is called.
            if (childType == null)
            {
                throw new ArgumentNullException("childType");
            }
            
            // A concrete class is mapped to its interface because relations are compared by
            // interface; if no interface is found, nothing is yielded.
            Type childInterface = childType.IsInterface
                ? childType
                : DataItem.GetInterfaceType(childType);

            // Despite its name, this value is matched against ParentType, using the run-time type
            // so that a subclass gets the relations of its own interface.
            Type childRuntimeInterface = DataItem.GetInterfaceType(this.GetType());

            if (null != childInterface)
            {
                foreach (ParentChildRelation relation in TypeRelations)
                {
                    if (relation.ChildType == childInterface && relation.ParentType == childRuntimeInterface)
                    {
                        yield return relation.RelationType;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields nothing when the list is empty, when the first element is not a DataItem
        /// or when its adapter is not a DbConnectionAdapter; only items returned by the adapter are
        /// considered.
        /// </summary>
        private static IEnumerable<IDataItem> FilterForChanges(IEnumerable<IDataItem> items)
        {
            List<IDataItem> list = items.ToList();

            DataItem root = list.FirstOrDefault() as DataItem; // They are all from the same DataLink, so we can use the first one to get the ItemCache.
            DbConnectionAdapter dbAdapter;
            IDictionary<IDataItem, long> dict;

            if (root != null && (dbAdapter = root.ConnectionAdapter as DbConnectionAdapter) != null)
            {
                // One lookup covers the whole list rather than one query per item.
                dict = dbAdapter.GetLastTransactionNumbers(list);

                foreach (var kvp in dict)
                {
                    DataItem item = kvp.Key as DataItem;
                    long transactionNumber = kvp.Value;
                    // For example, an item that knows transaction 10 is yielded when the database
                    // reports 12 and skipped when it reports 10.
                    if (!item.Inserted // Items inserted within this transaction are left out.
                        && (transactionNumber == TransactionLogMapper.FinalTransactionNumber // This indicates a deleted, but not committed, item.
                            || transactionNumber > item.LastTransactionNumber)) // Otherwise, check if the transaction number was updated compared to the last one we know of.
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Update yields at most one entry carrying change details; Create yields exactly one entry
        /// without details; any other operation throws once enumeration begins.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, DetailsPair>> CreateSaveAuditTrailEntryDetails(ItemOperation operation)
        {
            if (operation == ItemOperation.Update)
            {
                string description = GetUpdateAuditTrailEntryDescription(ItemStatus.ChangedPropertiesCategories);

                // A null description means the changed categories need no audit entry, so nothing
                // is yielded.
                if (description != null)
                {
                    yield return new KeyValuePair<string, DetailsPair>(description, CreateAuditTrailDetails());
                }
            }
            else if (operation == ItemOperation.Create)
            {
                // Copy-style descriptions are written only when copy entries are shown or the item
                // was created by a move, and the original URL has a non-empty host.
                if ((ShowCopyAuditTrailEntries || (CurrentCopyOptions & CopyOptions.CreatedByMove) != 0)
                    && OriginalUrl != null && OriginalUrl.Host.Length > 0)
                {
                    if (IsCopiedFromProcChild())
                    {
                        Uri procChildUrl = (Sequence.OriginalProcedure as DataItem).OriginalUrl;

                        string fromObject;
                        // A source under the procedure child is named just by name and extension;
                        // any other source keeps its full URL.
                        if (OriginalUrl.ToString().StartsWith(procChildUrl.ToString()))
                        {
                            fromObject = Name + "." + Extension;
                        }
                        else
                        {
                            fromObject = OriginalUrl.ToString();
                        }

                        string description = string.Format(CultureInfo.CurrentCulture, Resources.ObjectAuditTrailCreatedFromEWorkflowChild, fromObject, procChildUrl);

                        yield return new KeyValuePair<string, DetailsPair>(description, null);
                    }
                    else if ((CurrentCopyOptions & CopyOptions.SUPSTemplatesOnly) != 0)
                    {
                        // Templates-only copies yield a single entry with an empty description.
                        yield return new KeyValuePair<string, DetailsPair>(string.Empty, null);
                    }
                    else
                    {
                        // strip the query from the move parameter so that if move=true the created from url is the same
                        // regardless of whether the move was actually a copy or move
                        UriBuilder builder = new UriBuilder(this.OriginalUrl);
                        builder.Query = "";
                        Uri fromUrl = builder.Uri;
                        Uri parentFromUrl = fromUrl.ParentUri();
                        
                        // A procedure child folder is skipped in the reported source: an item x at
                        // a/f/x, with f such a folder, is reported as a/x.
                        if (ItemCache.GetItemTypeFromUri(parentFromUrl).ItemTypeId == Common.ItemTypeId.ProcedureChildFolderItem)
                        {
                            fromUrl = parentFromUrl.ParentUri().CreateChildUri(fromUrl.ItemNameWithExtension());
                        }
                        
                        Uri toUrl;
                        // Items under a sequence definition are reported one level up, as a child
                        // of the definition's parent.
                        if (this.Parent is ISequenceDefinition && this.Parent.Parent != null)
                        {
                            toUrl = this.Parent.Parent.Url.CreateChildUri(Url.ItemNameWithExtension());
                        }
                        else
                        {
                            toUrl = Url;
                        }

                        string description = string.Format(CultureInfo.CurrentCulture, Common.Properties.Resources.ObjectAuditTrailCopyDescription, fromUrl, toUrl);

                        yield return new KeyValuePair<string, DetailsPair>(description, null);
                    }
                }
                else
                {
                    // Without a copy or move context the item's own audit description is used.
                    yield return new KeyValuePair<string, DetailsPair>(AuditEntryDescription, null);
                }
            }
            else
            {
                // Reached for any operation other than Update or Create.
                throw new InvalidOperationException();
            }
        }
        
    #region object model

        /// <summary>
        /// These explicit IObject members yield empty sequences, so a DataItem adds no roles,
        /// identities or members of its own.
        /// </summary>
        IEnumerable<IRole> IObject.AssociatedRoles
        {
            get { yield break; }
        }

        IEnumerable<IIdentity> IObject.AssociatedIdentities
        {
            get { yield break; }
        }

        IEnumerable<IIdentity> IObject.AssociatedMembers
        {
            get { yield break; }
        }

    #endregion
    }
}
