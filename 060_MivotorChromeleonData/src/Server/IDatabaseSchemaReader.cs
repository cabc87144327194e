namespace Mivotor.Chromeleon.Data.Server
{
    using System.Data;
    using log4net;

    /// <summary>
    /// Interface for a reader of the schema present in a database.
    /// </summary>
    internal interface IDatabaseSchemaReader
    {
        /// <summary>
        /// Reads the schema present in the database.
        /// </summary>
        /// <param name="connection">The connection manager.</param>
        /// <param name="schema">The schema name.</param>
        /// <returns>The present schema.</returns>
        DataSet ReadPresentSchema(IConnectionManager connection, string schema);
    }
}
