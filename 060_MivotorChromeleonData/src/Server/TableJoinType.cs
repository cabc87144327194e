namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Type of join to make with respect to the original table and the other table to be joined to it. 
    /// </summary>
    public enum TableJoinType
    {
        /// <summary>
        /// If no matches, exclude rows from both tables.
        /// </summary>
        InnerJoin,

        /// <summary>
        /// If no matches, include rows from the joined table.
        /// </summary>
        LeftOuterJoin,

        LeftOuter = LeftOuterJoin
    }
}
