using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Provide methods to execute database commands.
    /// </summary>
    internal interface ICommandExecution
    {
        /// <summary>
        /// Execute a database command that returns data with requested datatypes.
        /// </summary>
        /// <param name="command">Database command to be executed.</param>
        /// <param name="resultTypes">Requested datatypes.</param>
        /// <param name="timeout">Command timeout value in seconds.</param>
        /// <returns>A list of rows, each row is a list of field values.</returns>
        IList<IList<object>> Select(DatabaseCommand command, IEnumerable<Type> resultTypes, int timeout = -1);

        /// <summary>
        /// Execute a database command that returns no data.
        /// </summary>
        /// <param name="command">Database command to be executed.</param>
        /// <param name="timeout">Command timeout value in seconds.</param>
        /// <returns>Value of 'number of database rows affected' as returned by ADO provider.</returns>
        /// <remarks>See also <see cref="IDbCommand.ExecuteNonQuery"/>.</remarks>
        int Execute(DatabaseCommand command, int timeout = -1);

        /// <summary>
        /// The ConnectionManager instance used to execute commands.
        /// </summary>
        IConnectionManager ConnectionManager { get; }
    }
}
