using log4net.Core;
using System.Transactions;
using Mivotor.Common.Utilities;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    /// <summary>
    /// Ordered by rising seriousness, so ordinal comparisons rank levels; keep new members in
    /// order.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Being zero, this is the default severity of an unset value.
        /// </summary>
        KnownLimitation = 0,
        Info,
        Warn,
        Error,
        Fatal,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Warning = Warn,
        Severe = Error,
        Critical = Fatal
    }
}
