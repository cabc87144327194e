/*
 * Holds tune data's header items and tune log entries as plain settable arrays, without further
 * logic.
 */
namespace Mivotor.Chromeleon.Data.DataItems
{
    internal class MSTuneData : Interfaces.ITuneData
    {
        public MSTuneData()
        {
        }

        #region ITuneData Members

        public Interfaces.IMSLogHeaderItem[] HeaderItems { get; set; }

        public Interfaces.ITuneLogEntry[] Entries { get; set; }

        #endregion
    }
}
