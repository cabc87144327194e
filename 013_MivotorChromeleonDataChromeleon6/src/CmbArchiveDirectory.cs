/*
 * Reads the directory listing of a Chromeleon 6 backup archive into memory and exposes it as a
 * read-only, enumerable list of items. The constructor fills two translation tables, gets the
 * listing as a binary buffer from the shared SDK instance, then reads the archive header and the
 * item records in stream order from one reader. Each record's raw directory type and, for
 * injection directories, its sample type are translated through those tables. After construction
 * the item list never changes.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using CM6SDKLib;

    using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
    using Mivotor.Chromeleon.Data.Common;

    public class CmbArchiveDirectory : IEnumerable<CmbArchiveItem>
    {
        ///
        /// NOTE: does not exist in CmDirType.
        ///       It distinguishes the Chromeleon 6 instrument configuration root from the Chromeleon 6 public root.
        ///
        private const CmDirType InstrumentConfigurationRootDirType = (CmDirType)0x10000;

        /// <summary>
        /// Filled only by the constructor, in the order the records appear in the buffer.
        /// </summary>
        private readonly List<CmbArchiveItem> m_Items = new List<CmbArchiveItem>();

        private readonly EnumerationMapping<CmDirType, ItemTypeId> m_ItemType =
                new EnumerationMapping<CmDirType, ItemTypeId>("item.type", ItemTypeId.Empty);

        private readonly EnumerationMapping<CmSampleType, SampleType> m_SampleType =
                new EnumerationMapping<CmSampleType, SampleType>("sample.Type", null);

        public CmbArchiveDirectory(string cmbFileName)
        {
            // Must run before ReadItems, because ReadItem translates each record's type codes
            // through these tables.
            CreateEnumerationMappings();

            var buffer = SharedCmInt.Instance.ReadCmbDirectoryInBinaryFormat(cmbFileName);
            var reader = new BinaryDataReader(buffer);
            // Header and items share one reader positioned by each read, so the header must be
            // consumed first or every item field would be misaligned.
            this.ReadArchiveHeader(reader);
            this.ReadItems(reader);
        }

        private void ReadArchiveHeader(BinaryDataReader reader)
        {
            this.Title = reader.ReadString();

            double numberOfDays = reader.ReadDouble();
            // The double is an OLE Automation date, counting days from 30 December 1899, with the
            // fraction giving the time of day; for example 2.5 becomes 1 January 1900 12:00.
            DateTime dateTimeUtc = DateTime.FromOADate(numberOfDays);

            int offsetInSeconds = reader.ReadInt32();
            // The decoded time is pinned to UTC and then shifted to the stored offset, so the
            // instant stays the same; an offset of 3600 shows 10:00 UTC as 11:00 +01:00.
            this.BackupDateTimeOffset = new DateTimeOffset(dateTimeUtc, TimeSpan.Zero).ToOffset(TimeSpan.FromSeconds(offsetInSeconds));

            string monikerInUtf16 = reader.ReadString();
            this.OriginalLocationMoniker = new Chromeleon6Moniker(monikerInUtf16);
        }

        private void ReadItems(BinaryDataReader reader)
        {
            // The header is followed by a record count; zero or a negative count leaves the list
            // empty.
            int itemCount = reader.ReadInt32();

            for (int i = 0; i < itemCount; i++)
            {
                // Passing i + 1 makes item Ids 1-based, so the item at index 0 has Id 1.
                var item = this.ReadItem(reader, i + 1);
                m_Items.Add(item);
            }
        }

        /// <summary>
        /// Reads one record in the layout name, title, moniker string, size, type code, plus an
        /// optional sample type; Path comes from the parsed moniker, not from the stream.
        /// </summary>
        private CmbArchiveItem ReadItem(BinaryDataReader reader, int number)
        {
            var item = new CmbArchiveItem();
            item.Name = reader.ReadString();
            item.Title = reader.ReadString();
            string monikerInUtf16 = reader.ReadString();
            item.Moniker = new Chromeleon6Moniker(monikerInUtf16);
            item.Path = item.Moniker.Path;
            item.OriginalSize = reader.ReadInt32();
            item.Type = m_ItemType[(CmDirType)reader.ReadInt32()];
            item.Id = number;

            // now it gets a little bit interesting...
            if (item.Type == ItemTypeId.InjectionDirectory)
            {
                // Only injection directory records carry this extra integer; reading it for any
                // other type would shift every record after it.
                item.InjectionType = m_SampleType[(CmSampleType)reader.ReadInt32()];
            }

            return item;
        }

        private void CreateEnumerationMappings()
        {
            // Both the modules directory and the modules templates directory translate to the same
            // group type.
            m_ItemType[CmDirType.cmModulesDir] = ItemTypeId.InstrumentSetsGroup;
            m_ItemType[CmDirType.cmModulesTemplatesDir] = ItemTypeId.InstrumentSetsGroup;
            m_ItemType[CmDirType.cmPublicLayoutsDir] = ItemTypeId.LayoutsGroup;
            m_ItemType[CmDirType.cmPublicInstMethodsDir] = ItemTypeId.InstrumentMethodsGroup;
            m_ItemType[CmDirType.cmPublicDirectory] = ItemTypeId.RootDir;
            m_ItemType[CmDirType.cmPublicReportsDir] = ItemTypeId.ReportsGroup;
            m_ItemType[CmDirType.cmPublicSequencesDir] = ItemTypeId.SequencesGroup;
            // The synthetic value from the constant above is registered like a real directory
            // type, so records carrying it translate to the instrument configuration root.
            m_ItemType[InstrumentConfigurationRootDirType] = ItemTypeId.InstrumentConfigurationRoot;
            m_ItemType[CmDirType.cmPublicMethodsDir] = ItemTypeId.MethodsGroup;
            m_ItemType[CmDirType.cmResultsDir] = ItemTypeId.ResultsGroup;
            m_ItemType[CmDirType.cmPublicViewsDir] = ItemTypeId.ViewsGroup;
            m_ItemType[CmDirType.cmModulesVirtualGroupDir] = ItemTypeId.InstrumentSetsVirtualGroup;
            m_ItemType[CmDirType.cmPublicScriptsDir] = ItemTypeId.ScriptsGroup;
            m_ItemType[CmDirType.cmPublicLibrariesDir] = ItemTypeId.LibrariesGroup;
            m_ItemType[CmDirType.cmModulesArchiveDir] = ItemTypeId.InstrumentSetsArchive;
            m_ItemType[CmDirType.cmInjectionsDir] = ItemTypeId.InjectionDirectory;
            m_ItemType[CmDirType.cmPublicHdCopyDir] = ItemTypeId.ReportTemplatesGroup;
            m_ItemType[CmDirType.cmPublicChromatogramFiltersDir] = ItemTypeId.PublicChromatogramFilterGroup;

            m_SampleType[CmSampleType.cmStandard] = SampleType.Standard;
            m_SampleType[CmSampleType.cmBracket] = SampleType.Bracket;
            m_SampleType[CmSampleType.cmCheckStandard] = SampleType.Check;
            m_SampleType[CmSampleType.cmUnknown] = SampleType.Unknown;
            m_SampleType[CmSampleType.cmSystemPeak] = SampleType.SystemPeak;
            m_SampleType[CmSampleType.cmBlank] = SampleType.Blank;
            m_SampleType[CmSampleType.cmCalibration] = SampleType.Calibration;
        }

        public string Title { get; private set; }

        public DateTimeOffset BackupDateTimeOffset { get; private set; }

        public int Count
        {
            get { return m_Items.Count; }
        }

        /// <summary>
        /// Zero-based, unlike item Ids; an index outside 0..Count-1 makes List&lt;T&gt; throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CmbArchiveItem this[int index]
        {
            get { return m_Items[index]; }
        }

        public Chromeleon6Moniker OriginalLocationMoniker { get; private set; }

        public IEnumerator<CmbArchiveItem> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
