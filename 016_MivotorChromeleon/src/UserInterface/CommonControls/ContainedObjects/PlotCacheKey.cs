/*
 * Builds a cache key for plotted data from an injection and a channel name, comparing both parts
 * case-insensitively. The constructor derives both parts once, so equality, hashing and the text
 * form all work on the same stored strings.
 */
using Mivotor.Chromeleon.Data;
using System;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    internal class PlotCacheKey
    {
        public string InjectionId { get; private set; }

        private string ChannelId { get; set; }

        public PlotCacheKey(IInjection injection, string channelName)
        {
            this.InjectionId = ToInjectionId(injection);
            this.ChannelId = ToChannelId(injection, channelName);
        }

        /// <summary>
        /// Matches only the injection part, so keys for different channels of one injection all
        /// match the same id.
        /// </summary>
        public bool EqualsInjectionId(string id)
        {
            return string.Equals(InjectionId, id, System.StringComparison.CurrentCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            PlotCacheKey key = obj as PlotCacheKey;
            if (key != null)
                return string.Equals(InjectionId, key.InjectionId, System.StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(ChannelId, key.ChannelId, System.StringComparison.CurrentCultureIgnoreCase);

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the stored strings as they are; the constructor's uppercasing helps keys that
            // compare equal land on the same hash.
            return InjectionId.GetHashCode() ^ ChannelId.GetHashCode();
        }

        public override string ToString()
        {
            // An injection id "ABC" and channel "uv" give "ABC_UV".
            return InjectionId + "_" + ChannelId;
        }

        public static string ToInjectionId(IInjection injection)
        {
            // Legacy sources are identified by their uppercased URL; all others by the Id
            // formatted with "N".
            if (injection.DataSource != null && injection.DataSource.Type == DataSourceType.Chromeleon6Legacy)
                return injection.Url.ToString().ToUpper();

            return injection.Id.ToString("N");
        }

        private static string ToChannelId(IInjection injection, string channelName)
        {
            return channelName.ToUpper();
        }
    }
}
