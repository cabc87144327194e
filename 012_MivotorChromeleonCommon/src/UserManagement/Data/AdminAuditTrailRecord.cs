using System;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System.Collections.Generic;
using System.Net;
using ProtoBuf;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using System.IO;
using Mivotor.Common.Serialization.ProtoBuf;


namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// With SkipConstructor set, protobuf-net creates instances without running any constructor, so
    /// a deserialized record never takes the current time, host or logged-on user; only the stored
    /// fields are present.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class AdminAuditTrailRecord
    {
        /// <summary>
        /// The parameterless constructor leaves every field at its default: a zero timestamp, an
        /// empty user id and no custom fields.
        /// </summary>
        public AdminAuditTrailRecord()
            : this(false)
        {
            // Nothing.
        }

        /// <summary>
        /// Passing true stamps the record with the current local time and offset, the application
        /// name and version, the local DNS host name and, when someone is logged on, that user's id
        /// and name.
        /// </summary>
        public AdminAuditTrailRecord(bool initialize)
        {
            if (initialize)
            {
                m_TimeStamp = DateTimeOffset.Now;
                // These setters go through SetOrRemoveCustomField, so a null or empty application
                // name, version or host name adds no field at all rather than an empty one.
                Application = LogonData.ApplicationName;
                ApplicationVersion = LogonData.ApplicationVersion;
                ClientHostName = Dns.GetHostName();
                // When nobody is logged on, or LoggedOnUser is null, UserId stays Guid.Empty and
                // UserName stays null.
                if (LogonData.IsLoggedOn)
                {
                    FullUserData loggedOnUser = LogonData.LoggedOnUser;
                    if (loggedOnUser != null)
                    {
                        m_UserId = loggedOnUser.Id;
                        m_UserName = loggedOnUser.Name;
                    }
                }//isloggedon
            }//to initialize
        }//cnstr



        /// <summary>
        ///     Key of a custom field containing a one-line operation description.
        /// </summary>
        public const string CUSTOM_FIELD_OPERATION = @"Action";

        /// <summary>
        ///     Key of a custom field containing a user comment for the submitted changes.
        /// </summary>
        public const string CUSTOM_FIELD_USER_COMMENT = @"Comment";

        /// <summary>
        ///     Key of a custom field containing additional information, e.g. a device host name, 
        ///     data vault name or (for user config data) a user account name.
        /// </summary>
        public const string CUSTOM_FIELD_ADDITIONAL_INFORMATION = @"AdditionalInformation";

        /// <summary>
        ///     Name of an optional byte array attachment containing some free-formatted 
        ///     information for the operation.
        /// </summary>
        public const string ATTACHMENT_DETAILS = @"Details";

        /// <summary>
        ///     Key of a custom field containing the application name like "Chromeleon".
        /// </summary>
        public const string CUSTOM_FIELD_APPLICATION = @"AppName";

        /// <summary>
        ///     Key of a custom field containing the application version like "7.2.7.0".
        /// </summary>
        public const string CUSTOM_FIELD_APPLICATION_VERSION = @"AppVersion";

        /// <summary>
        ///     Key of a custom field containing the client computer's host name.
        /// </summary>
        public const string CUSTOM_FIELD_COMPUTER = @"Computer";

        /// <summary>
        ///     Key of a custom field that may contain a display name of an affected object
        ///     like a user or a group, a policy name, a Data Vault name or a device host name.
        /// </summary>
        public const string CUSTOM_FIELD_AFFECTED_OBJECT = @"AffectedObject";

        /// <summary>
        ///     Key of a custom field containing the old value of a property which was modified. 
        ///     AffectedObject denotes the object, the property belongs to.
        /// </summary>
        public const string CUSTOM_FIELD_OLD_VALUE = "OldValue";

        /// <summary>
        ///     Key of a custom field containing the new value of a property which was modified. 
        ///     AffectedObject denotes the object, the property belongs to.
        /// </summary>
        public const string CUSTOM_FIELD_NEW_VALUE = "NewValue";

        /// <summary>
        ///     Key of a custom field containing the host name of the server
        ///     that is registering its user management policies for
        ///     globally effective policies, or the policies of Data Vaults.
        /// </summary>
        /// <remarks>
        /// May not be present on older Audit Entries.
        /// </remarks>
        public const string CUSTOM_FIELD_SERVER_HOST_NAME = @"Server";

        /// <summary>
        ///     Key of a custom field containing the host name of the server
        ///     for which the entry was converted from old history entries.
        /// </summary>
        public const string CUSTOM_FIELD_COMPATIBILITY_HISTORY_ENTRY_MARKER = @"ConvertedHistoryEntry";



        public class ComparerByTime : IComparer<AdminAuditTrailRecord>
        {
            public ComparerByTime(bool ascending)
            {
                m_Ascending = ascending;
            }

            /// <summary>
            /// A null record is given tick value 0, so it sorts first in ascending order and last
            /// in descending order. It ties with a record whose TimeStamp is still the default.
            /// </summary>
            static long GetTimeTicksFrom(AdminAuditTrailRecord rec)
            {
                if (rec == null)
                    return 0;
                // Only the local tick count is compared; the offset is ignored. For example, 10:00
                // at +02:00 sorts after 09:00 at +00:00 even though it is the earlier instant.
                return rec.TimeStamp.Ticks;
            }

            public int Compare(AdminAuditTrailRecord x, AdminAuditTrailRecord y)
            {
                long valX = GetTimeTicksFrom(x);
                long valY = GetTimeTicksFrom(y);
                int diff;
                // Explicit comparison rather than subtracting the ticks, because the difference of
                // two longs can overflow or not fit into an int.
                if (valX < valY)
                    diff = -1;
                else if (valX > valY)
                    diff = 1;
                else
                    diff = 0;

                // Negating is safe here because diff is only ever -1, 0 or 1.
                if (!m_Ascending)
                    return -diff;
                return diff;
            }

            /// <summary>
            /// A comparer that sorts ascendingly by record timestamps.
            ///
            /// It only considers trivial timestamp information.
            /// A null record is compared less the non-null records.
            /// </summary>
            public static IComparer<AdminAuditTrailRecord> Ascending
            {
                get
                {
                    // Lazy creation without locking: two threads may each build an instance. That
                    // is harmless because the comparer keeps no state beyond its direction.
                    if (s_AscendingComparer == null)
                        s_AscendingComparer = new ComparerByTime(ascending: true);
                    return s_AscendingComparer;
                }
            }

            /// <summary>
            /// A comparer that sorts descendingly by record timestamps.
            ///
            /// It only considers trivial timestamp information.
            /// A null record is compared greater the non-null records.
            /// </summary>
            public static IComparer<AdminAuditTrailRecord> Descending
            {
                get
                {
                    if (s_DescendingComparer == null)
                        s_DescendingComparer = new ComparerByTime(ascending: false);
                    return s_DescendingComparer;
                }
            }

            private static ComparerByTime s_AscendingComparer;
            private static ComparerByTime s_DescendingComparer;

            private bool m_Ascending;
        }//cls ComparerByTime



        /// <summary>
        ///    Gets or sets the event time stamp.
        /// </summary>
        public DateTimeOffset TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }


        /// <summary>
        ///     Gets the user name that is effective for the operation.
        /// </summary>
        /// <remarks>
        ///     Because the user may be renamed the user name may be stale at the time an entry is read.
        /// </remarks>
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }


        /// <summary>
        ///     Gets the invariant identifier of the user that is effective for the operation.
        /// </summary>
        public Guid UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }


        /// <summary>
        ///     Gets the host name of the client computer that was in use for the operation.
        /// </summary>
        public string ClientHostName
        {
            // All string properties from here down are stored as custom fields. A getter returns
            // null when the field is absent, and assigning null or "" removes the field.
            get { return GetCustomFieldValue(CUSTOM_FIELD_COMPUTER); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_COMPUTER, value); }
        }


        /// <summary>
        ///     Gets the application name like "Chromeleon" or "Chromeleon Script Editor" that 
        ///     was in use for the operation. 
        ///     May be an empty string if not known.
        /// </summary>
        public string Application
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_APPLICATION); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_APPLICATION, value); }
        }


        /// <summary>
        ///     Gets the application version string like "7.2.7.0" that 
        ///     was in use for the operation. 
        ///     May be an empty string if not known.
        /// </summary>
        public string ApplicationVersion
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_APPLICATION_VERSION); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_APPLICATION_VERSION, value); }
        }


        /// <summary>
        ///     Gets a one-line text with a user-readable operation description like 
        ///     "Modified user data for SE EMEA Germany / Support" or 
        ///     "Policy 'Cool Policy' deleted".
        /// </summary>
        /// <remarks>
        ///     The text is used to display the audit trail as a list.
        ///     It must be a single line by design.
        /// </remarks>
        public string Operation
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_OPERATION); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_OPERATION, value); }
        }


        /// <summary>
        ///     Gets a user comment for the user management operation or "" if none is available.
        /// </summary>
        /// <remarks>
        ///     Even though the property is intended to contain arbitrarily multiline text, 
        ///     it may be a single line, because it is displayed in a list view.
        ///     The storage design, however, is intended to hold multiline text, 
        ///     and thus allows for a future extension.
        /// </remarks>
        public string UserComment
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_USER_COMMENT); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_USER_COMMENT, value); }
        }


        /// <summary>
        ///     Gets optional additional information about the operation, like a device host name.
        /// </summary>
        public string AdditionalInformation
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_ADDITIONAL_INFORMATION); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_ADDITIONAL_INFORMATION, value); }
        }


        /// <summary>
        ///     Gets the host name of the server.
        /// </summary>
        /// <remarks>
        /// May not be present on older Audit Entries.
        /// </remarks>
        public string ServerHostName
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_SERVER_HOST_NAME); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_SERVER_HOST_NAME, value); }
        }


        /// <summary>
        ///     Gets a string with a user-readable display name of an object which was modified like
        ///     a user account name or an optional policy name. 
        ///     The string is intended to be displayed in a user interface. 
        ///     It may be an empty string if AdditionalInformation is sufficient.
        /// </summary>
        public string AffectedObject
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_AFFECTED_OBJECT); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_AFFECTED_OBJECT, value); }
        }


        /// <summary>
        /// Gets the old value of a property which was modified. AffectedObject is to
        /// denote the object, the property belongs to.
        /// </summary>
        /// <remarks>
        /// AffectedObject and OldValue and NewValue have sensible strings if they are set.
        /// The purpose and semantics is up to the writer of the events, typically a server.
        /// </remarks>
        public string OldValue
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_OLD_VALUE); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_OLD_VALUE, value); }
        }


        /// <summary>
        /// Gets the new value of a property which was modified. AffectedObject is to
        /// denote the object, the property belongs to.
        /// </summary>
        /// <remarks>
        /// AffectedObject and OldValue and NewValue have sensible strings if they are set.
        /// The purpose and semantics is up to the writer of the events, typically a server.
        /// </remarks>
        public string NewValue
        {
            get { return GetCustomFieldValue(CUSTOM_FIELD_NEW_VALUE); }
            set { SetOrRemoveCustomField(CUSTOM_FIELD_NEW_VALUE, value); }
        }


        /// <summary>
        /// Retrieves event information about operations.
        /// </summary>
        public IEnumerable<AdminAuditTrailCustomField> CustomFields
        {
            get
            {
                // The dictionary is created on first read because a record created without a
                // constructor, or deserialized with no fields, starts with a null dictionary.
                if (m_CustomFields == null)
                    m_CustomFields = new Dictionary<string, AdminAuditTrailCustomField>();
                // The enumeration order of the values is the dictionary's order, not insertion
                // order by contract.
                return m_CustomFields.Values;
            }//getter
        }//CustomFields


        /// <summary>
        ///     Gets all available named attachments.
        /// </summary>
        public IEnumerable<AdminAuditTrailAttachment> Attachments
        {
            get
            {
                if (m_Attachments == null)
                    m_Attachments = new Dictionary<string, AdminAuditTrailAttachment>();
                return m_Attachments.Values;
            }
        }


        /// <summary>
        /// Version 0 attachments hold raw protobuf bytes of a DetailsPair in Data, and are read
        /// directly with ProtoBufImpl.
        /// </summary>
        static IDetailsPair UnpackDetailsDataV0(AdminAuditTrailAttachment att)
        {
            if (att == null)
                return null;
            byte[] bytes = att.Data;
            if (bytes == null)
                return null;
            DetailsPair result;
            using (MemoryStream mem = new MemoryStream(bytes))
            {
                // Fields that need rebuilding after protobuf reads the data are restored by
                // UpdateAfterDeserialization, so any caller that deserializes a DetailsPair has to
                // call it as well.
                result = ProtoBufImpl.Deserialize<DetailsPair>(mem);
            }
            // It may return null if the serialized array has unknown contents.
            if (result != null)
                result.UpdateAfterDeserialization();

            return result;
        }//un


        /// <summary>
        /// Version 1 attachments were written through SetObject, so they are read back through
        /// GetObject; Data is only checked for null.
        /// </summary>
        static IDetailsPair UnpackDetailsDataV1(AdminAuditTrailAttachment att)
        {
            if (att == null)
                return null;
            byte[] bytes = att.Data;
            if (bytes == null)
                return null;
            DetailsPair result = att.GetObject<DetailsPair>();

            // It may return null if the serialized array has unknown contents.
            if (result != null)
                result.UpdateAfterDeserialization();

            return result;
        }//un



        /// <summary>
        /// Retrieves detailed information about operations.
        ///
		/// This may return null for entities that contain no detail information.
        /// </summary>
        public IDetailsPair GetDetails()
        {
            AdminAuditTrailAttachment att = GetAttachment(ATTACHMENT_DETAILS);
            // It may be null if no attachment was set.
            if (att == null)
                return null;
            // Any version other than 0 or 1 returns null instead of throwing, so readers tolerate
            // attachments in formats they do not know.
            int version = att.Version;
            switch (version)
            {
                case 0:
                    return UnpackDetailsDataV0(att);
                case 1:
                    return UnpackDetailsDataV1(att);
            }//swi
            return null;
        }//GetDetails



        /// <summary>
        ///     Sets or clears detailed information about operations.
        /// </summary>
        public void SetDetails(IDetailsPair details)
        {
            if (details == null)
            {
                RemoveAttachment(ATTACHMENT_DETAILS);
                return;
            }

            // A new attachment replaces any existing Details attachment as a whole, so no stale
            // data or metadata from an earlier version survives.
            AdminAuditTrailAttachment att = new AdminAuditTrailAttachment(ATTACHMENT_DETAILS);

            att.SetObject(details);
            // The version is set after SetObject so that GetDetails chooses the GetObject path
            // when reading.
            att.Version = 1;

            SetAttachment(att);
        }



        /// <summary>
        /// This is a rough estimate, not an exact serialized size. For example, "Admin" counts 6 +
        /// 5*2 = 16 bytes: a 6-byte header plus two bytes per UTF-16 character.
        /// </summary>
        static int EstimateSize(String s)
        {
            int bytes = 6; // 2 for type and 4 for length
            if (!String.IsNullOrEmpty(s))
                bytes += s.Length * 2;
            return bytes;
        }


        /// <summary>
        ///     Estimates the number of bytes needed to store the record.
        /// </summary>
        public int EstimateDataSize()
        {
            // 40 bytes covers the timestamp, the user id and the collection counts. Only the user
            // name is added separately, because the other fixed fields are part of the 40.
            int size = 40; // Fixed-size fields and counts

            size += EstimateSize(m_UserName);

            AdminAuditTrailCustomField prop;
            if (m_CustomFields != null)
            {
                foreach (KeyValuePair<string, AdminAuditTrailCustomField> pair in m_CustomFields)
                {
                    prop = pair.Value;
                    // Each entry adds 6 bytes for its own framing on top of the headers of its
                    // name and value. For example, Action="Deleted" gives 6 + 18 + 20 = 44 bytes.
                    size += 6;
                    size += EstimateSize(prop.Name);
                    size += EstimateSize(prop.Value);
                }
            }

            AdminAuditTrailAttachment att;
            if (m_Attachments != null)
            {
                foreach (KeyValuePair<string, AdminAuditTrailAttachment> pair in m_Attachments)
                {
                    att = pair.Value;
                    size += 6;
                    size += EstimateSize(att.Name);
                    // Attachment payloads count at their raw byte size, with no per-character
                    // doubling.
                    size += att.DataSize;
                    if (att.HasMetaData)
                    {
                        foreach (KeyValuePair<string, string> kvp in att.MetaData)
                        {
                            size += 6;
                            size += EstimateSize(kvp.Key);
                            size += EstimateSize(kvp.Value);
                        }
                    }
                }
            }

            return size;
        }


        /// <summary>
        ///     Removes the given custom property.
        /// </summary>
        /// <returns>True if the property existed and was removed.</returns>
        public bool RemoveCustomField(string name)
        {
            if (m_CustomFields == null)
            {
                return false;
            }
            return m_CustomFields.Remove(name);
        }//removeprop


        /// <summary>
        ///     Sets an event property or overwrites an existing one.
        ///     The value may be NULL or "".
        /// </summary>
        public void SetCustomFieldValue(string name, string value)
        {
            // A null name is stored under the key "", because Dictionary keys cannot be null.
            // FindCustomField applies the same mapping, so both can find the entry.
            if (name == null)
                name = String.Empty;
            AdminAuditTrailCustomField prop = new AdminAuditTrailCustomField(name, value);
            if (m_CustomFields == null)
            {
                m_CustomFields = new Dictionary<string, AdminAuditTrailCustomField>();
            }
            // Assigning through the indexer replaces an existing field instead of throwing on a
            // duplicate name.
            m_CustomFields[name] = prop;
        }


        /// <summary>
        ///     Sets an event property, overwrites an existing one, or removes it
        ///     if the value is NULL or "".
        /// </summary>
        public void SetOrRemoveCustomField(string name, string value)
        {
            // Callers can therefore never tell an empty value from an absent field through the
            // typed properties; both read back as null.
            if (String.IsNullOrEmpty(value))
                RemoveCustomField(name);
            else
                SetCustomFieldValue(name, value);
        }


        /// <summary>
        ///     Returns the custom field of a given name or null if it does not exist.
        /// </summary>
        public AdminAuditTrailCustomField FindCustomField(string name)
        {
            if (name == null)
                name = String.Empty;
            if (m_CustomFields == null)
                return null;
            AdminAuditTrailCustomField prop;
            m_CustomFields.TryGetValue(name, out prop);
            return prop;
        }


        /// <summary>
        ///     Returns the custom field of a given name, creates a new one and
        ///     adds it to the CustomFields collection if it does not exist.
        /// </summary>
        public AdminAuditTrailCustomField FindOrCreateCustomField(string name)
        {
            if (name == null)
                name = String.Empty;
            if (m_CustomFields == null)
                m_CustomFields = new Dictionary<string, AdminAuditTrailCustomField>();

            AdminAuditTrailCustomField prop;
            m_CustomFields.TryGetValue(name, out prop);
            if (prop == null)
            {
                // A newly created field has a null Value. It still counts as present in
                // CustomFields and in EstimateDataSize.
                prop = new AdminAuditTrailCustomField(name, null);
                m_CustomFields[name] = prop;
            }
            return prop;
        }


        /// <summary>
        ///     Retrieves the event info value or null if a field named by "name" does not exist.
        /// </summary>
        public string GetCustomFieldValue(string name)
        {
            AdminAuditTrailCustomField prop = FindCustomField(name);
            if (prop == null)
                return null;
            return prop.Value;
        }



        #region Attachments

        /// <summary>
        ///     Sets or overwrites the byte array attachment with a given name.
        /// </summary>
        public void SetAttachmentData(string name, byte[] data)
        {
            if (m_Attachments == null)
            {
                m_Attachments = new Dictionary<string, AdminAuditTrailAttachment>();
            }
            // The attachment is stored under the key given here, which may differ from how
            // GetAttachment validates names. Unlike the other methods, this one does not call
            // IsValidName.
            m_Attachments[name] = new AdminAuditTrailAttachment(name, data);
        }


        /// <summary>
        ///     Sets or overwrites the object attachment with a given name.
        /// </summary>
        public void SetAttachmentObject<T>(string name, T obj) where T : class
        {
            if (m_Attachments == null)
            {
                m_Attachments = new Dictionary<string, AdminAuditTrailAttachment>();
            }
            AdminAuditTrailAttachment att = new AdminAuditTrailAttachment(name);
            att.SetObject(obj);
            m_Attachments[name] = att;
        }


        /// <summary>
        ///     Gets the object attachment with a given name or null if it doesn't exist.
        /// </summary>
        public T GetAttachmentObject<T>(string name) where T : class
        {
            AdminAuditTrailAttachment att = GetAttachment(name);
            if (att == null)
                return null;
            return att.GetObject<T>();
        }


        /// <summary>
        ///     Removes the attachment with a given name or returns false if it does not exist.
        /// </summary>
        public bool RemoveAttachment(String name)
        {
            if (m_Attachments == null)
            {
                return false;
            }
            // An invalid name returns false before the lookup, so no key that fails IsValidName
            // can ever be removed through this method.
            if (!AdminAuditTrailAttachment.IsValidName(name))
            {
                return false;
            }
            return m_Attachments.Remove(name);
        }


        /// <summary>
        ///     Gets the byte array attachment with a given name or null if it doesn't exist.
        /// </summary>
        public byte[] GetAttachmentData(string name)
        {
            if (m_Attachments == null)
            {
                return null;
            }
            if (!AdminAuditTrailAttachment.IsValidName(name))
                return null;
            AdminAuditTrailAttachment att;
            m_Attachments.TryGetValue(name, out att);
            if (att == null)
                return null;
            return att.Data;
        }


        /// <summary>
        ///     Gets the attachment with a given name or null if it doesn't exist.
        /// </summary>
        public AdminAuditTrailAttachment GetAttachment(string name)
        {
            if (m_Attachments == null)
            {
                return null;
            }

            if (!AdminAuditTrailAttachment.IsValidName(name))
                return null;
            AdminAuditTrailAttachment att;
            m_Attachments.TryGetValue(name, out att);
            return att;
        }


        /// <summary>
        ///     Sets the attachment with a given name.
        /// </summary>
        public void SetAttachment(AdminAuditTrailAttachment attachment)
        {
            if (attachment == null)
                return;
            if (m_Attachments == null)
                m_Attachments = new Dictionary<string, AdminAuditTrailAttachment>();
            // The key is taken from the attachment's own Name, so setting an attachment with the
            // same name replaces the earlier one.
            m_Attachments[attachment.Name] = attachment;
        }

        #endregion Attachments

        [ProtoMember(1)]
        [CmDataMember(MemberName = "TimeStamp")]
        private DateTimeOffset m_TimeStamp;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "UserName")]
        private string m_UserName;

        [ProtoMember(3)]
        [CmDataMember(MemberName = "UserId")]
        private Guid m_UserId;

        /// <summary>
        /// OverwriteList makes protobuf-net replace the dictionary when it reads the data, instead
        /// of merging into an existing one. Tag numbers 1, 2, 3, 7 and 8 are part of the stored
        /// format and must not change.
        /// </summary>
        [ProtoMember(7, OverwriteList = true)]
        [CmDataMember(MemberName = "CustomFields"
            , KnownType = typeof(AdminAuditTrailCustomField)
            )]
        private Dictionary<string, AdminAuditTrailCustomField> m_CustomFields;

        [CmDataMember(MemberName = "Attachments"
            , KnownType = typeof(AdminAuditTrailAttachment)
            )]
        [ProtoMember(8, OverwriteList = true)]
        private Dictionary<string, AdminAuditTrailAttachment> m_Attachments;

    }
}//ns
