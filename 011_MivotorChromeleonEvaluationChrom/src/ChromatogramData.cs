/*
 * Holds the evaluation state attached to a chromatogram data item: a ChromatogramModel linked back
 * to this object and to the item's Chromatogram, a set of modified flags, and a cached XML form of
 * the model. The modified flags are recomputed from the model whenever they are read. The XML
 * cache is refilled lazily by GetValidXmlData, cleared by InvalidateXmlData (also after
 * deserialization), or set directly by SetValidXmlData.
 */
using System;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    [CmDataContract]
    public class ChromatogramData : ItemData, ICmSerializable
    {
        public ChromatogramData(DataItem item)
            : base(item)
        {
            // When the item is not a Chromatogram, the model gets a DefaultContextSearchStrategy
            // instead of the chromatogram's navigation strategy.
            ChromatogramModel = new ChromatogramModel(Chromatogram, Chromatogram != null ? Chromatogram.ContextNavigationStrategy : new DefaultContextSearchStrategy());
            XmlData = string.Empty;
            IsXmlDataValid = true;
        }

        public ChromatogramData(ChromatogramData other, DataItem item)
            : base(other, item)
        {
            // The clone goes through the ChromatogramModel setter, which links it to this object
            // and to the new item's Chromatogram rather than to the source's.
            ChromatogramModel = (ChromatogramModel)other.m_ChromatogramModel.Clone();
            XmlData = other.XmlData;
            IsXmlDataValid = other.IsXmlDataValid;
        }

        internal string XmlData { get; private set; }

        internal bool IsXmlDataValid { get; private set; }

        [Flags()]
        public enum ModifiedStates
        {
            None = 0x00,
            Manipulated = 0x01,
            ManuallyAssigned = 0x02,
            Imported = 0x04,
            Frozen = 0x08
        }

        /// <summary>
        /// Reads through ModifiedStatus, so the answer reflects the model's current state, not only
        /// the last stored value.
        /// </summary>
        private bool GetModifiedFlag(ModifiedStates flag)
        {
            return ((ModifiedStatus & flag) != 0);
        }

        private void SetModifiedFlag(ModifiedStates bit, bool value)
        {
            if (value)
            {
                m_ModifiedStatus |= bit;
            }
            else
            {
                m_ModifiedStatus &= ~bit;
            }
        }

        /// <summary>
        /// Each read rewrites all four flags from the model before returning; for example, a
        /// manipulated model with frozen results gives Manipulated | Frozen = 0x09. A value written
        /// through the setter is therefore replaced on the next read.
        /// </summary>
        internal ModifiedStates ModifiedStatus
        {
            get
            {
                SetModifiedFlag(ModifiedStates.ManuallyAssigned, (m_ChromatogramModel.ManualComponentAssignments.Count > 0));
                SetModifiedFlag(ModifiedStates.Manipulated, (m_ChromatogramModel.Manipulated));
                SetModifiedFlag(ModifiedStates.Frozen, (m_ChromatogramModel.HasFrozenResults));
                SetModifiedFlag(ModifiedStates.Imported, (m_ChromatogramModel.Imported));

                return m_ModifiedStatus;
            }
            set
            {
                m_ModifiedStatus = value;
            }
        }

        public bool Imported
        {
            get { return GetModifiedFlag(ModifiedStates.Imported); }
            set { SetModifiedFlag(ModifiedStates.Imported, value); }
        }

        internal Chromatogram Chromatogram
        {
            get { return Item as Chromatogram; }
        }

        internal ChromatogramModel ChromatogramModel
        {
            get
            {
                return m_ChromatogramModel;
            }

            // The previous model is detached first, so that only the current model points back to
            // this object and its chromatogram.
            set
            {
                if (m_ChromatogramModel != null)
                {
                    m_ChromatogramModel.Chromatogram = null;
                    m_ChromatogramModel.BacklinkToData = null;
                }

                m_ChromatogramModel = value;

                if (m_ChromatogramModel != null)
                {
                                        m_ChromatogramModel.BacklinkToData = this;
                    m_ChromatogramModel.Chromatogram = Chromatogram;
                }
            }
        }

        internal bool CacheDataInNotSupportedFormatAvailable { get;set;}

        private const string ModelXmlElementName = "Model";
        private ModifiedStates m_ModifiedStatus;
        private ChromatogramModel m_ChromatogramModel;

        internal override ItemData Copy(DataItem newItem)
        {
            return new ChromatogramData(this, newItem);
        }

        #region ICmSerializable
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            // The model is read in place, so its links to this object and the chromatogram stay
            // set.
            source.ReadObject(ModelXmlElementName, ChromatogramModel, true);
            // The cached XML no longer matches the model that was just read.
            InvalidateXmlData();
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(ModelXmlElementName, ChromatogramModel);
        }
        #endregion

        /// <summary>
        /// Rebuilds the cache only when it is invalid: XML from the model if any modified flag is
        /// set, otherwise an empty string. Later calls return the cache until InvalidateXmlData
        /// runs again.
        /// </summary>
        internal string GetValidXmlData()
        {
            if (!IsXmlDataValid)
            {
                if (ModifiedStatus != ModifiedStates.None)
                {
                    XmlData = ChromatogramModel.GetXml(false);
                }
                else
                {
                    XmlData = string.Empty;
                }
                IsXmlDataValid = true;
            }
            return XmlData;
        }

        internal void InvalidateXmlData()
        {
            XmlData = string.Empty;
            IsXmlDataValid = false;
        }

        /// <summary>
        /// Marks the given text as the current cache without checking it against the model.
        /// </summary>
        internal void SetValidXmlData(string xml)
        {
            XmlData = xml;
            IsXmlDataValid = true;
        }
    }
}
