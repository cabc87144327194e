/*
 * Bundles admin audit trail entries into one user manager command that is serialized with
 * protobuf-net and run on a module. The command holds a list of AddAdminAuditTrailItem objects and
 * a target. Each item names a primary slot, an optional additional slot and the records to write
 * there. The target says whether the records go to the local store, the central store or both. It
 * is kept as a private int with its own numbering, so the wire value does not follow the order of
 * the AuditTrailTarget members. ExecuteOnModule hands the whole command to
 * ICmUserModule.AddAdminAuditTrail.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Data;
    using ProtoBuf;
    using Service;


    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AddAdminAuditTrailCommand : CmUserCommandBase
    {
        #region fields

        /// <summary>
        /// OverwriteList makes protobuf-net replace the list on deserialization instead of
        /// appending to a list that already exists.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private List<AddAdminAuditTrailItem> m_Items;

        /// <summary>
        /// Stored as 0 = LocalAndCentral, 1 = Central, 2 = Local, which differs from the enum's own
        /// ordinals; since the constructor is skipped on deserialization, a missing field stays 0
        /// and reads back as LocalAndCentral.
        /// </summary>
        [ProtoMember(2)]
        private int m_AuditTrailTarget;

        #endregion

        #region .ctor

        public AddAdminAuditTrailCommand()
            : base()

        {
            // Without a target argument the command writes to both stores.
            Target = AuditTrailTarget.LocalAndCentral;
        }

        public AddAdminAuditTrailCommand(AddAdminAuditTrailItem item)
            : base()
        {
            Target = AuditTrailTarget.LocalAndCentral;
            AddItem(item);
        }
        public AddAdminAuditTrailCommand(IEnumerable<AddAdminAuditTrailItem> items)
            : base()
        {
            Target = AuditTrailTarget.LocalAndCentral;
            AddItems(items);
        }

        public AddAdminAuditTrailCommand(AuditTrailTarget target, AddAdminAuditTrailItem item)
            : base()
        {
            Target = target;
            AddItem(item);
        }
        public AddAdminAuditTrailCommand(AuditTrailTarget target, IEnumerable<AddAdminAuditTrailItem> items)
            : base()
        {
            Target = target;
            AddItems(items);
        }



        #endregion

        /// <summary>
        /// Creates the backing list on first access, so callers can add through the returned list
        /// even before any item was added.
        /// </summary>
        public IList<AddAdminAuditTrailItem> Items
        {
            get
            {
                if (m_Items == null) m_Items = new List<AddAdminAuditTrailItem>();
                return m_Items;
            }
        }

        /// <summary>
        /// Sums the record counts of all items; for example, two items holding 3 and 0 records give
        /// 3, and no list yields 0 without creating one.
        /// </summary>
        public int RecordCount
        {
            get
            {
                if (m_Items == null) return 0;
                int result = 0;
                foreach (var item in m_Items)
                {
                    result += item.RecordCount;
                }
                return result;
            }
        }

        /// <summary>
        /// Translates between the enum and the stored int; any int outside 0 to 2 reads as
        /// LocalAndCentral.
        /// </summary>
        public AuditTrailTarget Target
        {
            get
            {
                switch (m_AuditTrailTarget)
                {
                    case 0: return AuditTrailTarget.LocalAndCentral;
                    case 1: return AuditTrailTarget.Central;
                    case 2: return AuditTrailTarget.Local;
                    default: return AuditTrailTarget.LocalAndCentral;
                }
            }
            // A value outside the three named members leaves the stored int unchanged.
            set
            {
                switch (value)
                {
                    case AuditTrailTarget.LocalAndCentral: m_AuditTrailTarget = 0; break;
                    case AuditTrailTarget.Central: m_AuditTrailTarget = 1; break;
                    case AuditTrailTarget.Local: m_AuditTrailTarget = 2; break;
                }
            }
        }

        /// <summary>
        /// True for Central and for LocalAndCentral.
        /// </summary>
        public bool HasCentralTarget
        {
            get
            {
                var t = Target;
                return (t == AuditTrailTarget.Central) || (t == AuditTrailTarget.LocalAndCentral);
            }
        }

        /// <summary>
        /// True for Local and for LocalAndCentral.
        /// </summary>
        public bool HasLocalTarget
        {
            get
            {
                var t = Target;
                return (t == AuditTrailTarget.Local) || (t == AuditTrailTarget.LocalAndCentral);
            }
        }

        /// <summary>
        /// Used as the public face of the target only; its member order is not what gets
        /// serialized.
        /// </summary>
        public enum AuditTrailTarget
        {
            Local,
            Central,
            LocalAndCentral,
        }

        /// <summary>
        /// A null item is ignored rather than added.
        /// </summary>
        public void AddItem(AddAdminAuditTrailItem item)
        {
            if (item == null) return;
            if (m_Items == null) m_Items = new List<AddAdminAuditTrailItem>();
            m_Items.Add(item);
        }

        /// <summary>
        /// A null sequence is ignored, but AddRange keeps every element of a non-null sequence,
        /// nulls included.
        /// </summary>
        public void AddItems(IEnumerable<AddAdminAuditTrailItem> items)
        {
            if (items == null) return;
            if (m_Items == null) m_Items = new List<AddAdminAuditTrailItem>();
            m_Items.AddRange(items);
        }

        /// <summary>
        /// Double dispatch: the module picks its audit trail handler, and its answer comes back as
        /// the base result type.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null) throw new ArgumentNullException("module");
            return module.AddAdminAuditTrail(this);
        }

        /// <summary>
        /// Maps the two flags to a target: both set gives LocalAndCentral, one set gives that store
        /// alone, and neither set throws ArgumentException with the current target left as it was.
        /// </summary>
        public void SetTarget(bool local, bool central)
        {
            if (local)
            {
                if (central)
                {
                    Target = AuditTrailTarget.LocalAndCentral;
                    return;
                }
            }
            if (local)
            {
                Target = AuditTrailTarget.Local;
                return;
            }
            if (central)
            {
                Target = AuditTrailTarget.Central;
                return;
            }
            throw new ArgumentException(UserManagementResources.ERR_ADMIN_AUDIT_TRAIL_NO_TARGET);
        }
    }

    /// <summary>
    /// One unit of audit data whose records all belong to its slot; MatchSlot lets a receiver find
    /// the item for a slot by either its primary or its additional slot.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AddAdminAuditTrailItem
    {
        [ProtoMember(1)]
        private AdminAuditTrailSlot m_Slot;

        [ProtoMember(2)]
        private AdminAuditTrailSlot m_AdditionalSlot;

        /// <summary>
        /// Also replaced, not appended to, when protobuf-net reads the item.
        /// </summary>
        [ProtoMember(3, OverwriteList = true)]
        private List<AdminAuditTrailRecord> m_Records;

        public AddAdminAuditTrailItem()
        {
        }

        public AddAdminAuditTrailItem(AdminAuditTrailSlot slot)
        {
            m_Slot = slot;
        }

        public AddAdminAuditTrailItem(AdminAuditTrailSlot slot, AdminAuditTrailSlot additionalSlot)
        {
            m_Slot = slot;
            m_AdditionalSlot = additionalSlot;
        }

        public AddAdminAuditTrailItem(AdminAuditTrailSlot slot, AdminAuditTrailSlot additionalSlot, AdminAuditTrailRecord record)
        {
            m_Slot = slot;
            m_AdditionalSlot = additionalSlot;
            AddRecord(record);
        }

        public AddAdminAuditTrailItem(AdminAuditTrailSlot slot, AdminAuditTrailSlot additionalSlot, IEnumerable<AdminAuditTrailRecord> records)
        {
            m_Slot = slot;
            m_AdditionalSlot = additionalSlot;
            AddRecords(records);
        }

        public AdminAuditTrailSlot Slot
        {
            get
            {
                return m_Slot;
            }
            set
            {
                m_Slot = value;
            }
        }

        public AdminAuditTrailSlot AdditionalSlot
        {
            get
            {
                return m_AdditionalSlot;
            }
            set
            {
                m_AdditionalSlot = value;
            }
        }

        public int RecordCount
        {
            get
            {
                if (m_Records == null) return 0;
                return m_Records.Count;
            }
        }

        /// <summary>
        /// The getter creates an empty list on first read; the setter copies the sequence, so later
        /// changes to the caller's collection do not reach the item, and null drops the list so
        /// RecordCount becomes 0.
        /// </summary>
        public IEnumerable<AdminAuditTrailRecord> Records
        {
            get
            {
                if (m_Records == null) m_Records = new List<AdminAuditTrailRecord>();
                return m_Records;
            }
            set
            {
                if (value == null) m_Records = null;
                else m_Records = new List<AdminAuditTrailRecord>(value);
            }
        }

        /// <summary>
        /// Compares through the slot type's Equals; a null argument never matches, and a null slot
        /// is skipped.
        /// </summary>
        public bool MatchSlot(AdminAuditTrailSlot slot)
        {
            if (slot == null) return false;
            if ((m_Slot != null) && (m_Slot.Equals(slot))) return true;
            if ((m_AdditionalSlot != null) && (m_AdditionalSlot.Equals(slot))) return true;
            return false;
        }

        public void AddRecord(AdminAuditTrailRecord record)
        {
            if (record == null) return;
            if (m_Records == null) m_Records = new List<AdminAuditTrailRecord>();
            m_Records.Add(record);
        }

        /// <summary>
        /// Null entries in the sequence are skipped one by one, so the list holds only non-null
        /// records.
        /// </summary>
        public void AddRecords(IEnumerable<AdminAuditTrailRecord> records)
        {
            if (records == null) return;
            if (m_Records == null) m_Records = new List<AdminAuditTrailRecord>();
            foreach (var item in records)
            {
                if (item == null) continue;
                m_Records.Add(item);
            }
        }

        /// <summary>
        /// Builds text such as "(2 records)" followed by each non-null slot's text, separated by ",
        /// ".
        /// </summary>
        public override string ToString()
        {
            var msg = "(" + RecordCount.ToString() + " records)";
            if (m_Slot != null)
            {
                msg += ", " + m_Slot.ToString();
            }
            if (m_AdditionalSlot != null)
            {
                msg += ", " + m_AdditionalSlot.ToString();
            }
            return msg;
        }
    }

}
