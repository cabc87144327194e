/*
 * Pairs an injection with its channels and a default sort index. By default, the index is the
 * injection's position in its containing list, or -1 when there is none. Properties are read-only
 * after construction. AsNotMemberOfMainList returns a copy with the main-list flag cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    public class InjectionChannels
    {
        public InjectionChannels(IInjection injection)
            : this(injection, IndexOf(injection))
        {
        }

        /// <summary>
        /// Channels becomes a one-element array whose only entry is null.
        /// </summary>
        public InjectionChannels(IInjection injection, Int32 index)
            : this(injection, new IChannel[1], index)
        {
        }

        public InjectionChannels(IInjection injection, IEnumerable<IChannel> channels)
            : this(injection, channels, IndexOf(injection))
        {
        }

        public InjectionChannels(IInjection injection, IEnumerable<IChannel> channels, Int32 index)
        {
            Injection = injection;
            Channels = channels;
            DefaultSortOrderIndex = index;
            IsMemberOfMainList = true;
        }

        public IInjection Injection { get; private set; }

        public IEnumerable<IChannel> Channels { get; private set; }

        public IEnumerable<String> ChannelNames
        {
            // Deferred projection, re-evaluated against Channels on each enumeration.
            get { return Channels.Select(c => c.ChannelName); }
        }

        public Int32 DefaultSortOrderIndex { get; private set; }

        public Boolean IsMemberOfMainList { get; private set; }

        public InjectionChannels AsNotMemberOfMainList()
        {
            // The object initializer runs after the constructor, so it overrides the constructor's
            // true with false.
            return new InjectionChannels(Injection, Channels, DefaultSortOrderIndex)
            {
                IsMemberOfMainList = false,
            };
        }

        /// <summary>
        /// Returns -1 when the injection or its ContainingList is null; otherwise returns the
        /// list's IndexOf result unchanged.
        /// </summary>
        private static Int32 IndexOf(IInjection injection)
        {
            var index = -1;
            if (injection != null)
            {
                var items = injection.ContainingList;
                if (items != null)
                {
                    index = items.IndexOf(injection);
                }
            }
            return index;
        }
    }
}
