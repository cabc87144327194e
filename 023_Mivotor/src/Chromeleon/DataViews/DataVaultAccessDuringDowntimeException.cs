// Written from its caller in 023 (DataTreeView refuses an item of a vault in active downtime).
namespace Mivotor.Chromeleon.DataViews
{
    using System;

    /// <summary>An item of a data vault was asked for while the vault is in its planned downtime.</summary>
    [Serializable]
    public class DataVaultAccessDuringDowntimeException : Exception
    {
        public DataVaultAccessDuringDowntimeException(string message)
            : base(message)
        {
        }
    }
}
