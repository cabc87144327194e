using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>Utilities to work with the injections of sequences.</summary>
    public static class SequenceHelper
    {
        /// <summary>
        /// The channel names of a sequence's injections: first those of its finished injections, then
        /// those only its other injections hold (each name once, in the order found).
        /// </summary>
        public static void GetChannelNames(ISequence sequence, bool evaluationChannelsOnly, out IList<string> finishedChannelNames, out IList<string> otherChannelNames)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");
            GetChannelNames(sequence.Injections, evaluationChannelsOnly, out finishedChannelNames, out otherChannelNames);
        }

        /// <summary>
        /// The channel names of injections: first those of the finished injections, then those only
        /// the other injections hold (each name once, in the order found). evaluationChannelsOnly
        /// leaves out channels that are not evaluated, as <see cref="ChannelHelpers.GetAvailableChannelNames(IInjection, bool, bool)"/> does.
        /// </summary>
        public static void GetChannelNames(IEnumerable<IInjection> injections, bool evaluationChannelsOnly, out IList<string> finishedChannelNames, out IList<string> otherChannelNames)
        {
            if (injections == null)
                throw new ArgumentNullException("injections");
            var finished = new List<string>();
            var other = new List<string>();
            foreach (IInjection injection in injections)
            {
                bool isFinished = injection.Status != null && injection.Status.Value == (double)InjectionStatus.Finished;
                foreach (string name in ChannelHelpers.GetAvailableChannelNames(injection, evaluationChannelsOnly, false))
                {
                    if (isFinished && !finished.Contains(name))
                    {
                        finished.Add(name);
                        other.Remove(name);
                    }
                    else if (!isFinished && !finished.Contains(name) && !other.Contains(name))
                    {
                        other.Add(name);
                    }
                }
            }
            finishedChannelNames = finished;
            otherChannelNames = other;
        }
    }
}
