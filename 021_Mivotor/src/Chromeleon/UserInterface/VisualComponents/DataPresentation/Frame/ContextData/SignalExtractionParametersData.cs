/*
 * Maps channel names to IChannel objects, comparing names case-insensitively with the invariant
 * culture. The collection constructor keys each channel by its ChannelName. AddOrSet changes this
 * instance's dictionary and returns a new wrapper around that same dictionary, while Remove
 * changes it in place and reports whether the name was present. GetSignalExtractionParameters
 * reads one channel back, or returns null.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    public class SignalExtractionParametersData
    {
        public const string DATA_ID = "SignalExtractionParametersData";

        #region Construction

        public SignalExtractionParametersData()
        {
            // Because of this comparer, names that differ only in case address the same entry.
            m_SignalExtractionParametersDictionary = new Dictionary<string, IChannel>(System.StringComparer.InvariantCultureIgnoreCase);
        }

        public SignalExtractionParametersData(IEnumerable<IChannel> SignalExtractionParametersCollection)
        {
            m_SignalExtractionParametersDictionary = new Dictionary<string, IChannel>(System.StringComparer.InvariantCultureIgnoreCase);
            foreach (IChannel signalEParam in SignalExtractionParametersCollection)
            {
                // Add throws ArgumentException when two channels share a name ignoring case, and
                // ArgumentNullException for a null ChannelName.
                m_SignalExtractionParametersDictionary.Add(signalEParam.ChannelName, signalEParam);
            }
        }

        /// <summary>
        /// Keeps the passed dictionary, and with it its comparer, without copying it.
        /// </summary>
        private SignalExtractionParametersData(Dictionary<string, IChannel> signalExtractionParameterDictionary)
        {
            m_SignalExtractionParametersDictionary = signalExtractionParameterDictionary;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Returns all stored SignalExtractionParameters.
        /// </summary>
        public IEnumerable<IChannel> SignalExtractionParametersCollection
        {
            // Returns the dictionary's live value collection, so later adds and removes show
            // through it.
            get { return m_SignalExtractionParametersDictionary.Values; }
        }

        /// <summary>
        /// Removes the SignalExtractionParameters for given channelName and returns whether they existed.
        /// </summary>
        public bool RemoveSignalExtractionParameters(string channelName)
        {
            // A null name throws ArgumentNullException from ContainsKey.
            if (m_SignalExtractionParametersDictionary.ContainsKey(channelName))
            {
                m_SignalExtractionParametersDictionary.Remove(channelName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a copy context data with the SignalExtractionParameters added or replaced for given channelName.
        /// </summary>
        public SignalExtractionParametersData AddOrSetSignalExtractionParameters(string channelName, IChannel channel)
        {
            // Same null rule as Remove; an existing entry is overwritten, otherwise a new one is
            // added.
            if (m_SignalExtractionParametersDictionary.ContainsKey(channelName))
            {
                m_SignalExtractionParametersDictionary[channelName] = channel;
            }
            else
            {
                m_SignalExtractionParametersDictionary.Add(channelName, channel);
            }

            return new SignalExtractionParametersData(m_SignalExtractionParametersDictionary);
        }

        /// <summary>
        /// Returns the SignalExtractionParameters that associated with specified channelName
        /// or null if it doesn't exist.
        /// </summary>
        public IChannel GetSignalExtractionParameters(string channelName)
        {
            // Null or empty names return null before any lookup, so this method does not throw on
            // them.
            if (string.IsNullOrEmpty(channelName))
            {
                return null;
            }

            if (!m_SignalExtractionParametersDictionary.ContainsKey(channelName))
            {
                return null;
            }

            return m_SignalExtractionParametersDictionary[channelName];
        }

        #endregion

        #region Private Data Members

        private Dictionary<string, IChannel> m_SignalExtractionParametersDictionary;

        #endregion
    }
}
