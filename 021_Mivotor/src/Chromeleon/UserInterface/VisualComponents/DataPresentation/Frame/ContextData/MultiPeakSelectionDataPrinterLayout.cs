/*
 * Holds a map from string ids to MultiPeakSelectionData, keyed with the dictionary's default
 * case-sensitive comparer. The add/set and remove methods change the map of the instance they are
 * called on. They then return a new instance that wraps that same dictionary, so the old and new
 * objects keep seeing each other's later changes. Only Clone, through the private copy
 * constructor, builds an independent dictionary with new hint lists and new PeakSelection objects.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    public class MultiPeakSelectionDataPrinterLayout : ICloneable
    {
        #region Static

        public const string DATA_ID = "MultiPeakSelectionDataPrinterLayout";

        #endregion

        #region Construction

        public MultiPeakSelectionDataPrinterLayout()
        {
            m_MultiPeakSelectionDataCollection = new Dictionary<string, MultiPeakSelectionData>();
        }

        /// <summary>
        /// Wraps the given dictionary without copying it. The add/set and remove methods pass their
        /// own dictionary here, so the returned object shares storage with the one they were called
        /// on.
        /// </summary>
        private MultiPeakSelectionDataPrinterLayout(
            Dictionary<string, MultiPeakSelectionData> multiPeakSelectionDataCollection)
        {
            m_MultiPeakSelectionDataCollection = multiPeakSelectionDataCollection;
        }

        /// <summary>
        /// Copy used by Clone: it chains to the default constructor for a fresh dictionary, then
        /// rebuilds each entry's hint list. Each hint is recreated with the one-argument
        /// OverlayHint constructor, so every copied hint reports IsPermanent false, whatever the
        /// source hint held.
        /// </summary>
        private MultiPeakSelectionDataPrinterLayout(MultiPeakSelectionDataPrinterLayout multiPeakSelectionDataPrinterLayout)
            : this()
        {
            foreach (KeyValuePair<string, MultiPeakSelectionData> kvp in
                multiPeakSelectionDataPrinterLayout.m_MultiPeakSelectionDataCollection)
            {
                List<OverlayHint<PeakSelection>> selectionList = new List<OverlayHint<PeakSelection>>();

                foreach (OverlayHint<PeakSelection> value in kvp.Value.PeakSelectionList)
                {
                    // The internal PeakSelection copy constructor copies every field of the source
                    // selection into a new object.
                    selectionList.Add(new OverlayHint<PeakSelection>(new PeakSelection(value.OverlayItem)));
                }

                MultiPeakSelectionData selectionData = new MultiPeakSelectionData(selectionList);
                m_MultiPeakSelectionDataCollection.Add(kvp.Key, selectionData);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a copy context data with the MultiPeakSelectionData for given curveName removed.
        /// </summary>
        public MultiPeakSelectionDataPrinterLayout RemoveMultiplePeakSelectionData(string id)
        {
            // Removing an id that is absent leaves the map unchanged. A null id makes ContainsKey
            // throw ArgumentNullException.
            if (m_MultiPeakSelectionDataCollection.ContainsKey(id))
            {
                m_MultiPeakSelectionDataCollection.Remove(id);
            }

            return new MultiPeakSelectionDataPrinterLayout(m_MultiPeakSelectionDataCollection);
        }

        /// <summary>
        /// Returns a copy context data with the MultiPeakSelectionData added or replaced for given curveName.
        /// </summary>
        public MultiPeakSelectionDataPrinterLayout AddOrSetMultiplePeakSelectionData(string id, MultiPeakSelectionData multiPeakSelectionData)
        {
            // A null id throws ArgumentNullException from ContainsKey. Otherwise an existing entry
            // is overwritten or a new one is added.
            if (m_MultiPeakSelectionDataCollection.ContainsKey(id))
            {
                m_MultiPeakSelectionDataCollection[id] = multiPeakSelectionData;
            }
            else
            {
                m_MultiPeakSelectionDataCollection.Add(id, multiPeakSelectionData);
            }

            return new MultiPeakSelectionDataPrinterLayout(m_MultiPeakSelectionDataCollection);
        }

        /// <summary>
        /// Returns the MultiPeakSelectionData associated with specified curveName
        /// or null if it doesn't exist.
        /// </summary>
        public MultiPeakSelectionData GetMultiPeakSelectionData(string id)
        {
            // Null or empty ids return null before the dictionary is touched, so this lookup does
            // not throw on a null id, unlike the add and remove methods.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (!m_MultiPeakSelectionDataCollection.ContainsKey(id))
            {
                return null;
            }

            return m_MultiPeakSelectionDataCollection[id];
        }

        public object Clone()
        {
            return new MultiPeakSelectionDataPrinterLayout(this);
        }

        #endregion

        #region Private Data Members

        private Dictionary<string, MultiPeakSelectionData> m_MultiPeakSelectionDataCollection;

        #endregion
    }
}
