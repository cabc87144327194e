/*
 * Presents the metadata of an MS raw item from two sources: a database part set by the
 * constructors, and a file header plus file part loaded together from the owning item on first
 * use. Name, IsFinished, the detector type and the other database-backed members never touch the
 * file. The axes, step bounds and detector serial number go through FilePart and may trigger the
 * load. LoadFileData builds the file part from the header through MSRawItemMapper, and
 * ResetFilePart drops both so the next access loads them again.
 */
using System;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.RawData.MS;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
    public class MSRawMetadataWrapper : IMSRawMetadata, ISpectralFieldMetadata, ICloneable
    {
        [NotNull]
        private readonly MSRawItem m_Owner;
        [NotNull]
        private readonly MSRawMetadataDatabasePart m_DatabasePart;
        /// <summary>
        /// LoadFileData and ResetFilePart set and clear the file part and the header together.
        /// </summary>
        private MSRawMetadataFilePart m_FilePart;
        private MSFileHeader m_FileHeader;

        public MSRawMetadataWrapper([NotNull] MSRawItem owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            m_Owner = owner;
            m_DatabasePart = new MSRawMetadataDatabasePart();
        }

        /// <summary>
        /// Clones the other wrapper's database part, file part and header so the copy is
        /// independent. The copy is bound to newOwner, which later file loads use.
        /// </summary>
        public MSRawMetadataWrapper([NotNull] MSRawMetadataWrapper other, MSRawItem newOwner)
        {
            m_Owner = newOwner;

            if (other.DatabasePart != null)
                m_DatabasePart = (MSRawMetadataDatabasePart)other.DatabasePart.Clone();

            if (other.m_FilePart != null)
                m_FilePart = (MSRawMetadataFilePart)other.m_FilePart.Clone();

            if (other.m_FileHeader != null)
                m_FileHeader = other.m_FileHeader.Clone();
        }

        internal MSRawMetadataDatabasePart DatabasePart
        {
            get
            {
                return m_DatabasePart;
            }
        }

        /// <summary>
        /// The first access with no file part calls the owner's LoadFileHeader, which also fills
        /// FileHeader. The value stays cached until ResetFilePart.
        /// </summary>
        internal MSRawMetadataFilePart FilePart
        {
            get
            {
                if (m_FilePart == null)
                {
                    LoadFileData();
                }
                return m_FilePart;
            }
        }

        internal MSFileHeader FileHeader
        {
            get
            {
                if (m_FileHeader == null)
                {
                    LoadFileData();
                }
                return m_FileHeader;
            }
        }

        /// <summary>
        /// True only when both the header and the file part are present, so callers can check
        /// without starting a load.
        /// </summary>
        internal bool FileDataLoaded
        {
            get
            {
                return m_FileHeader != null && m_FilePart != null;
            }
        }
        private void LoadFileData()
        {
            this.LoadFileData(m_Owner.LoadFileHeader());
        }

        /// <summary>
        /// Takes a header that is already loaded; a null header throws before any state changes. A
        /// fresh file part replaces any old one, so its values come only from this header.
        /// </summary>
        internal void LoadFileData(MSFileHeader fileHeader)
        {
            if (fileHeader == null)
            {
                throw new ArgumentNullException();
            }
            m_FileHeader = fileHeader;
            m_FilePart = new MSRawMetadataFilePart();
            MSRawItemMapper.InitMetadataFilePartFromFileHeader(m_FileHeader, m_FilePart);
        }

        internal void ResetFilePart()
        {
            m_FilePart = null;
            m_FileHeader = null;
        }

        #region IMSRawMetadata

        /// <summary>
        /// Throws NotSupportedException; copies are made through the constructor that takes another
        /// wrapper.
        /// </summary>
        public object Clone()
        {
            throw new NotSupportedException();
        }

        public bool IsTimeContinuous
        {
            get
            {
                return m_DatabasePart.IsTimeContinuous;
            }
        }

        public IAxis TimeAxis
        {
            get
            {
                return this.FilePart.TimeAxis;
            }
        }

        public double StepMin
        {
            get
            {
                return this.FilePart.StepMin;
            }
        }

        public double StepMax
        {
            get
            {
                return this.FilePart.StepMax;
            }
        }

        public IAxis ScanAxis
        {
            get
            {
                return this.FilePart.ScanAxis;
            }
        }

        public IAxis SignalAxis
        {
            get
            {
                return this.FilePart.SignalAxis;
            }
        }

        public string Name
        {
            get
            {
                return m_DatabasePart.Name;
            }
        }

        public bool IsFinished
        {
            get
            {
                return m_DatabasePart.IsFinished;
            }
        }

        public DetectorType DetectorType
        {
            get
            {
                return m_DatabasePart.DetectorType;
            }
        }

        public string DetectorDevice
        {
            get
            {
                return m_DatabasePart.DetectorDevice;
            }
        }

        /// <summary>
        /// Unlike DetectorDevice and DriverId, the serial number comes from the file part, so
        /// reading it can load the file header.
        /// </summary>
        public string DetectorSerialNumber
        {
            get
            {
                return this.FilePart.DetectorSerialNumber;
            }
        }

        public string DriverId
        {
            get
            {
                return m_DatabasePart.DriverId;
            }
        }

        public ReadOnlyCollection<IMetadataItem> StructuredSpectrumMetadata
        {
            get
            {
                return m_DatabasePart.StructuredSpectrumMetadata;
            }
        }

        public ReadOnlyCollection<HoldPeriod> HoldPeriods
        {
            get
            {
                return m_DatabasePart.HoldPeriods;
            }
        }

        /// <summary>
        /// Adds the item to the database part, so it appears in StructuredSpectrumMetadata and is
        /// included when MSRawItemData serializes or hashes that part.
        /// </summary>
        public void AddToStructuredSpectrumMetadata(MetadataItem metadataItem)
        {
            m_DatabasePart.AddToStructuredSpectrumMetadata(metadataItem);
        }

        #endregion
    }
}
