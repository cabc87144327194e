/*
 * Access rights as bits, where ReadWrite equals 3, which is Read combined with Write.
 */
using System;

namespace Mivotor.Chromeleon.Data.SqlServer
{
    [Flags]
    public enum SqlServerAccessType
    {
        Read = 1,
        Write = 2,
        AlterSchema = 4,
        Owner = 8,

        ReadWrite = 3
    }
}
