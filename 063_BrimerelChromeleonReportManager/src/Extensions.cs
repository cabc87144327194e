/*
 * Decides whether a Chromeleon injection counts as finished, optionally logging its URL and status
 * name at debug level.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Brimerel.Chromeleon.ReportManager
{
    internal static class Extensions
    {
        public static bool IsInjectionFinished(this IInjection injection, bool log = false)
        {
            if (injection == null)
                throw new ArgumentNullException(nameof(injection));
            // Because && binds tighter than ||, an Interrupted status counts as finished even
            // without an inject time, while Finished also needs InjectTime to have a value.
            var isInjectionFinished = (injection.InjectTime.Value.HasValue && injection.Status.Value == (double)InjectionStatus.Finished || injection.Status.Value == (double)InjectionStatus.Interrupted);

            if (log)
                s_Log.DebugFormat("{0}: {1} = {2}", nameof(IsInjectionFinished), injection.Url, GetInjectionStatusString(injection));

            return isInjectionFinished;
        }

        private static string GetInjectionStatusString(IInjection injection)
        {
            string statusString;

            try
            {
                // The double status is truncated to int; a null or undefined value, or any
                // exception, yields an empty name.
                statusString = injection.Status.Value != null && Enum.IsDefined(typeof(InjectionStatus), (int)injection.Status.Value.Value)
                    ? new Mivotor.Common.Serialization.EnumSerializationAdapter<InjectionStatus>((InjectionStatus)(int)injection.Status.Value.Value).ValueName
                    : string.Empty;
            }
            catch
            {
                statusString = string.Empty;
            }

            return statusString;
        }

        /// <summary>
        /// Entries go to the SequenceMonitor logger.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(SequenceMonitor));
    }
}
