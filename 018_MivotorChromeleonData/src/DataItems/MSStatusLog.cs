/*
 * Holds a status log's header items and entries, and finds the entry whose retention time lies
 * nearest a requested time.
 */
namespace Mivotor.Chromeleon.Data.DataItems
{
    internal class MSStatusLog : Interfaces.IStatusLog
    {
        public MSStatusLog()
        {
        }

        #region IStatusLog Members

        public Interfaces.IMSLogHeaderItem[] HeaderItems { get; set; }

        public Interfaces.IStatusLogEntry[] Entries { get; set; }

        public Interfaces.IStatusLogEntry AtTime(double retentionTime)
        {
            // A null or empty entry array yields null.
            if (Entries != null && Entries.Length > 0)
            {
                int pos = 0;
                double distance = System.Math.Abs(Entries[0].RetentionTime - retentionTime);
                for (int i = 1; i < Entries.Length; i++)
                {
                    // Strict less-than keeps the earliest entry on ties; e.g. times 1.0, 2.0, 3.0
                    // queried at 2.4 give distances 1.4, 0.4, 0.6, so index 1 wins.
                    if (System.Math.Abs(Entries[i].RetentionTime - retentionTime) < distance)
                    {
                        distance = System.Math.Abs(Entries[i].RetentionTime - retentionTime);
                        pos = i;
                    }
                }

                return Entries[pos];
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
