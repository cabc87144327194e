/*
 * Supplies the SQL Server 2008 dialect details for the SqlClient-based attributes base class. It
 * matches the 2005 class with two differences: DateTime also maps to datetime2, listed ahead of
 * datetime, and the lock-escalation property returns an ALTER TABLE format instead of an empty
 * string. Both overrides read static data, so every instance returns the same list object and the
 * same text.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Helper class to retrieve SQL Server 2008 specific attributes over the SQLClient ADO.NET provider.
    /// </summary>
    class SqlServer2008OverSqlClientAttributes : SqlServerOverSqlClientAttributes
    {
        public SqlServer2008OverSqlClientAttributes(ConnectionManager connectionManager, DatabaseSchemaTableHelper schemaTableHelper) : base(connectionManager, schemaTableHelper)
        {
        }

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
            
            new DatabaseTypeMapping(typeof (DateTime), false, "datetime2", typeof (DateTime)),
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
                // A composite format with one slot: {0} takes the table name after ALTER TABLE,
                // and the resulting statement switches off lock escalation for that table.
                return "ALTER TABLE {0} SET (LOCK_ESCALATION = DISABLE)";
            }
        }
    }
}
