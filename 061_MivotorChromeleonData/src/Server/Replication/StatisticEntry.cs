/*
 * Records one tracked operation: its type, start time, an end time and success flag set by
 * SetSucceed or SetFailed, an error message, plus lists of engine information snapshots and
 * redirect-removal trigger times that grow with each call. ToString folds all of this into one
 * line of text. The duration in minutes is derived from end minus start, and each list is joined
 * with semicolons. Until SetSucceed or SetFailed runs, DoneAt stays DateTime.MinValue, so the
 * printed end time is that minimum and the duration comes out as a large negative number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivotor.Chromeleon.Data.Common.Replication.Server;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal sealed class StatisticEntry
    {
        private readonly string m_Detail;
        private readonly IList<EngineInformation> m_ReplicationInformationList;
        private readonly IList<DateTime> m_RemoveRedirectionInfoTriggerTimeList;
        /// <summary>
        /// Stays empty unless SetFailed supplies a message; SetSucceed leaves any earlier message
        /// in place.
        /// </summary>
        private string m_ErrorMessage = string.Empty;

        public StatisticEntry(StatEntryType type, DateTime now, string detail)
        {
            m_Detail = detail;
            m_ReplicationInformationList = new List<EngineInformation>();
            m_RemoveRedirectionInfoTriggerTimeList = new List<DateTime>();

            EntryType = type;
            CreatedAt = now;
            // MinValue marks an entry that has not yet finished.
            DoneAt = DateTime.MinValue;
        }

        private bool Succeed { get; set; }

        public StatEntryType EntryType { get; private set; }

        private DateTime CreatedAt { get; set; }
        private DateTime DoneAt { get; set; }

        public void SetFailed(DateTime now, string errorMessage)
        {
            Succeed = false;
            DoneAt = now;
            m_ErrorMessage = errorMessage;
        }

        public void SetSucceed(DateTime now)
        {
            Succeed = true;
            DoneAt = now;
        }

        public override string ToString()
        {
            const string isoFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
            // Placeholder indices follow the argument order of the Format call below, not their
            // place in the text: Details reads {5} and Message reads {4}.
            const string trackingFormat = "Type: {0}; Succeeded: {1}; Start: {2}; End: {3}; Details: {5}; Message: [{4}]; Duration in min:[{6}]; XVault Engine Info:[{7}]; Remove RedirectInfo Times:[{8}]";
            var entryInforamtion = GetCurrentReplicationInformationDetail();
            var durationTimeInMinutes = GetDurationTimeInMinutesDetail();
            var removeredirectInfoTimes = GetRedirectInfoRemovalTimeDetails();
            var track = string.Format(trackingFormat, EntryType, Succeed, CreatedAt.ToString(isoFormat), DoneAt.ToString(isoFormat), m_ErrorMessage, m_Detail, durationTimeInMinutes, entryInforamtion, removeredirectInfoTimes);
            return track;
        }

        private string GetRedirectInfoRemovalTimeDetails()
        {
            if ((m_RemoveRedirectionInfoTriggerTimeList != null) && m_RemoveRedirectionInfoTriggerTimeList.Count > 0)
            {
                var countOfList = m_RemoveRedirectionInfoTriggerTimeList.Count;
                var builder = new StringBuilder();
                for (var i = 0; i < countOfList; i++)
                {
                    // Each trigger time uses the same millisecond-and-offset format as the start
                    // and end times.
                    var singleTime = string.Format("{0}", m_RemoveRedirectionInfoTriggerTimeList[i].ToString("yyyy-MM-dd HH:mm:ss.fffzzz"));
                    builder.Append(singleTime);

                    // The separator goes only between items, so three times give two semicolons
                    // and no trailing one.
                    if (i != countOfList - 1)
                    {
                        builder.Append(";");
                    }
                }

                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Formats the duration with at least two integer digits and one decimal; for example, a
        /// start of 10:00:00 and an end of 10:01:30 give 1.5 minutes, printed as "01.5".
        /// </summary>
        private string GetDurationTimeInMinutesDetail()
        {
            var tempDurationInMinutes = string.Empty;
            double duration;
            if (GetDurationInMinutes(out duration))
            {
                tempDurationInMinutes = string.Format("{0:00.0}", duration);
            }
            return tempDurationInMinutes;
        }

        private bool GetDurationInMinutes(out double duration)
        {
            try
            {
                var span = DoneAt.Subtract(CreatedAt);
                duration = span.TotalMinutes;
                return true;
            } catch
            {
                duration = double.NaN;
            }
            return false;
        }

        private string GetCurrentReplicationInformationDetail()
        {
            if ((m_ReplicationInformationList != null) && m_ReplicationInformationList.Count > 0)
            {
                var countOfList = m_ReplicationInformationList.Count;
                var builder = new StringBuilder();
                for (var i = 0; i < countOfList; i++)
                {
                    var singleStat = m_ReplicationInformationList[i];
                    // A null LastEngineError prints as empty text rather than failing.
                    var singleInfo = string.Format("XVault Engine State:'{0}'; Last Error:''{1}; Pending Packages:'{2}'", singleStat.EngineState, singleStat.LastEngineError != null ? singleStat.LastEngineError.ToString() : string.Empty, singleStat.PendingPackages);
                    builder.Append(singleInfo);

                    if (i != countOfList - 1)
                    {
                        builder.Append(";");
                    }
                }

                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends rather than replaces, so repeated calls keep every snapshot in the order given.
        /// </summary>
        public void SetInformation(EngineInformation information)
        {
            m_ReplicationInformationList.Add(information);
        }

        public void TrackRemoveRedirectInfo(DateTime now)
        {
            m_RemoveRedirectionInfoTriggerTimeList.Add(now);
        }
    }
}
