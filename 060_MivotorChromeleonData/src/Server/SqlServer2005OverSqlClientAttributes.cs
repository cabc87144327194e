/*
 * Supplies the SQL Server 2005 dialect details for the SqlClient-based attributes base class: a
 * fixed table of CLR-to-database type mappings and an empty lock-escalation format. The
 * constructor only forwards its dependencies to the base. Both overrides read static data, so
 * every instance answers the same way.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Helper class to retrieve SQL Server 2005 specific attributes over the SQLClient ADO.NET provider.
    /// </summary>
    class SqlServer2005OverSqlClientAttributes : SqlServerOverSqlClientAttributes
    {
        public SqlServer2005OverSqlClientAttributes(ConnectionManager connectionManager, DatabaseSchemaTableHelper schemaTableHelper) : base(connectionManager, schemaTableHelper)
        {
        }

        /// <summary>
        /// Built once and shared by all instances. The entries flagged true are ntext, image and
        /// the two (max) types. DateTime maps only to datetime in this version.
        /// </summary>
        static readonly List<DatabaseTypeMapping> s_SupportedTypeMappings = new List<DatabaseTypeMapping>()
        {
            new DatabaseTypeMapping(typeof(int), false, "int", typeof(int)),

            new DatabaseTypeMapping(typeof(long), false, "bigint", typeof(long)),

            new DatabaseTypeMapping(typeof(string), false, "nvarchar", typeof(string)),
            new DatabaseTypeMapping(typeof(string), true, "ntext", typeof(string)),
            new DatabaseTypeMapping(typeof(string), true, "nvarchar", typeof(string), "(max)", -1, -1, -1),

            new DatabaseTypeMapping(typeof(System.Guid), false, "uniqueidentifier", typeof(System.Guid)),

            new DatabaseTypeMapping(typeof(bool), false, "bit", typeof(bool)),

            new DatabaseTypeMapping(typeof(double), false, "float", typeof(double)),
            
            new DatabaseTypeMapping(typeof (DateTime), false, "datetime", typeof (DateTime)),
            
            new DatabaseTypeMapping(typeof(byte[]), true, "image", typeof(byte[])),
            new DatabaseTypeMapping(typeof(byte[]), true, "varbinary", typeof(byte[]), "(max)", -1, -1, -1),
        };

        public override IEnumerable<DatabaseTypeMapping> SupportedTypeMappings
        {
            get
            {
                return s_SupportedTypeMappings;
            }
        }

        public override string DisableLockEscalationFormat
        {
            get
            {
                // This is empty, unlike the ALTER TABLE format of the 2008 class, so no
                // lock-escalation statement text is given for this version.
                return string.Empty;
            }
        }
    }
}
