using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
    /// <summary>
    /// The info about audit trail column.
    /// </summary>
    public class AuditTrailColumnInfo
    {
        /// <summary>
        /// Id of the audit trail slot column.
        /// </summary>
        public const string COLUMN_ID_SLOT = "audit_trail_slot";
        /// <summary>
        /// Id of the audit trail record column.
        /// </summary>
        public const string COLUMN_ID_RECORD = "audit_trail_record";
        /// <summary>
        /// Id of the time stamp column.
        /// </summary>
        public const string COLUMN_ID_TIME = "time_stamp";
        /// <summary>
        /// Id of the user name column.
        /// </summary>
        public const string COLUMN_ID_USER = "user_name";
        /// <summary>
        /// Id of the user id column.
        /// </summary>
        public const string COLUMN_ID_USER_ID = "user_id";
        /// <summary>
        /// Id of the computer name column.
        /// </summary>
        public const string COLUMN_ID_COMPUTER = "computer_name";
        /// <summary>
        /// Id of the application name column.
        /// </summary>
        public const string COLUMN_ID_APPLICATION = "app_name";
        /// <summary>
        /// Id of the application version column.
        /// </summary>
        public const string COLUMN_ID_VERSION = "app_version";
        /// <summary>
        /// Id of the user comment column.
        /// </summary>
        public const string COLUMN_ID_USER_COMMENT = "user_comment";
        /// <summary>
        /// Id of the additional information column.
        /// </summary>
        public const string COLUMN_ID_ADDITIONAL_INFO = "additional_info";
        /// <summary>
        /// Id of the operation column.
        /// </summary>
        public const string COLUMN_ID_OPERATION = "operation";
        /// <summary>
        /// Id of the orginazation unit id column.
        /// </summary>
        public const string COLUMN_ID_ORGUNIT_ID = "orgunit_id";
        /// <summary>
        /// Id of the orginazation unit name column.
        /// </summary>
        public const string COLUMN_ID_ORGUNIT = "orgunit_name";
        /// <summary>
        /// Id of the category column.
        /// </summary>
        public const string COLUMN_ID_CATEGORY = "category";
        /// <summary>
        /// Id of the affected object column.
        /// </summary>
        public const string COLUMN_ID_AFFECTED_OBJECT = "affected_object";
        /// <summary>
        /// Id of the old value column.
        /// </summary>
        public const string COLUMN_ID_OLD_VALUE = "old_value";
        /// <summary>
        /// Id of the new value column.
        /// </summary>
        public const string COLUMN_ID_NEW_VALUE = "new_value";
        /// <summary>
        /// Id of the server host column.
        /// </summary>
        public const string COLUMN_ID_SERVER_HOST = "server_host";
        /// <summary>
        /// Id of the object type column.
        /// </summary>
        public const string COLUMN_ID_OBJECT_TYPE = "object_type";

        string m_Id;
        string m_HeaderText;
        int m_DefaultWidth;

        /// <summary>
        /// Creates an instance for a standard column.
        /// </summary>
        /// <param name="id">The column id.</param>
        public AuditTrailColumnInfo(string id)
        {
            m_Id = id;
            // Unknown ids, and the slot and record columns, keep the id as the header and a width
            // of 100.
            m_HeaderText = id;
            m_DefaultWidth = 100;

            switch (id)
            {
                case COLUMN_ID_SLOT:
                case COLUMN_ID_RECORD:
                    break;
                case COLUMN_ID_TIME:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_DATE_TIME;
                    m_DefaultWidth = 160;
                    break;
                case COLUMN_ID_USER_ID:
                    // The user id column keeps the id as its header.
                    m_HeaderText = id;
                    m_DefaultWidth = 80;
                    break;
                case COLUMN_ID_USER:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_USER;
                    m_DefaultWidth = 80;
                    break;
                case COLUMN_ID_COMPUTER:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_COMPUTER;
                    m_DefaultWidth = 150;
                    break;
                case COLUMN_ID_APPLICATION:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_APPLICATION;
                    m_DefaultWidth = 220;
                    break;
                case COLUMN_ID_VERSION:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_APPLICATION_VERSION;
                    m_DefaultWidth = 150;
                    break;
                case COLUMN_ID_USER_COMMENT:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_USER_COMMENT;
                    m_DefaultWidth = 240;
                    break;
                case COLUMN_ID_ADDITIONAL_INFO:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_ADDITIONAL_INFO;
                    m_DefaultWidth = 300;
                    break;
                case COLUMN_ID_OPERATION:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_OPERATION;
                    m_DefaultWidth = 240;
                    break;
                case COLUMN_ID_ORGUNIT_ID:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_ORGUNIT_ID;
                    m_DefaultWidth = 80;
                    break;
                case COLUMN_ID_ORGUNIT:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_ORGUNIT;
                    m_DefaultWidth = 120;
                    break;
                case COLUMN_ID_CATEGORY:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_CATEGORY;
                    m_DefaultWidth = 200;
                    break;
                case COLUMN_ID_AFFECTED_OBJECT:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_AFFECTED_OBJECT;
                    m_DefaultWidth = 150;
                    break;
                case COLUMN_ID_OLD_VALUE:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_OLD_VALUE;
                    m_DefaultWidth = 120;
                    break;
                case COLUMN_ID_NEW_VALUE:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_NEW_VALUE;
                    m_DefaultWidth = 120;
                    break;
                case COLUMN_ID_SERVER_HOST:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_SERVER_HOST_NAME;
                    m_DefaultWidth = 150;
                    break;
                case COLUMN_ID_OBJECT_TYPE:
                    m_HeaderText = UserManagementResources.AUDIT_COL_HEADER_OBJECT_TYPE;
                    m_DefaultWidth = 200;
                    break;
                default:
                    break;
            }// switch
        }

        /// <summary>
        /// Creates an instance for a custom column.
        /// </summary>
        /// <param name="id">The column id.</param>
        /// <param name="headerText">The header text.</param>
        /// <param name="defaultWidth">The default width.</param>
        public AuditTrailColumnInfo(string id, string headerText, int defaultWidth)
        {
            m_Id = id;
            m_HeaderText = headerText;
            m_DefaultWidth = defaultWidth;
        }

        /// <summary>
        /// The column id.
        /// </summary>
        public string Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// The column header text.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return m_HeaderText;
            }
            set
            {
                m_HeaderText = value;
            }
        }

        /// <summary>
        /// The default width of this column.
        /// </summary>
        public int DefaultWidth
        {
            get
            {
                return m_DefaultWidth;
            }
            set
            {
                m_DefaultWidth = value;
            }
        }

        /// <summary>
        /// The value type of column.
        /// </summary>
        public Type ValueType
        {
            get
            {
                // The type follows the id alone, so a custom column with an unknown id reports
                // object.
                return GetDefaultColumnType(m_Id);
            }
        }

        /// <summary>
        /// Returns the column type for the given column id.
        /// </summary>
        /// <param name="columnId">The column id.</param>
        /// <returns>The column type.</returns>
        public static Type GetDefaultColumnType(string columnId)
        {
            // Null is rejected because a switch on a null string would otherwise fall through to
            // object silently.
            if (columnId == null)
                throw new ArgumentNullException("columnId");

            switch (columnId)
            {
                case COLUMN_ID_SLOT:
                    return typeof(AdminAuditTrailSlot);
                case COLUMN_ID_RECORD:
                    return typeof(AdminAuditTrailRecord);
                case COLUMN_ID_TIME:
                    return typeof(DateTimeOffset);
                case COLUMN_ID_USER:
                case COLUMN_ID_COMPUTER:
                case COLUMN_ID_APPLICATION:
                case COLUMN_ID_VERSION:
                case COLUMN_ID_USER_COMMENT:
                case COLUMN_ID_ADDITIONAL_INFO:
                case COLUMN_ID_OPERATION:
                case COLUMN_ID_ORGUNIT:
                case COLUMN_ID_CATEGORY:
                case COLUMN_ID_AFFECTED_OBJECT:
                case COLUMN_ID_OLD_VALUE:
                case COLUMN_ID_NEW_VALUE:
                case COLUMN_ID_SERVER_HOST:
                case COLUMN_ID_OBJECT_TYPE:
                    return typeof(string);
                case COLUMN_ID_USER_ID:
                case COLUMN_ID_ORGUNIT_ID:
                    return typeof(Guid);
                default:
                    return typeof(object);

            } // switch
        }
    }
}
