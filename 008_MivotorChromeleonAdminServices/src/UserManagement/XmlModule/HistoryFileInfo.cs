/*
 * Describes one history file by its path, year and month, and reads the history entries stored in
 * it. MayContainEntriesMatchingFilter compares only the file's year and month with the filter's
 * time bounds, so a file outside the range can be skipped without reading it. ReadHistoryEntries
 * loads the whole file through the file access layer and parses it as a sequence of
 * length-prefixed Unicode strings, each holding one XML entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    internal class HistoryFileInfo
    {

        #region Public Properties

        public string PathName { get; set; }

        public int Month { get; set; }

        public int Year { get; set; }

        #endregion


        #region Public Methods

        public bool MayContainEntriesMatchingFilter( HistoryFilter filter )
        {
            // Counts months from year zero so that year and month compare as one number. Year 5,
            // Month 3 gives 63; a TimeFrom in year 5, month 4 gives 64, so that file is excluded.
            int fileRelMonth = 12 * Year + Month;

            if (filter.HasTimeFrom)
            {
                int filterRelMonth = 12 * filter.TimeFrom.Year + filter.TimeFrom.Month;
                if (fileRelMonth < filterRelMonth)
                {
                    return false;
                }
            }

            // Bounds are compared by month only, so a file from the same month as TimeFrom or
            // TimeTo is kept even when its entries fall outside the exact times.
            if (filter.HasTimeTo)
            {
                int filterRelMonth = 12 * filter.TimeTo.Year + filter.TimeTo.Month;
                if (fileRelMonth > filterRelMonth)
                {
                    return false;
                }
            }

            return true;
        }

        private static List<HistoryEntry> ReadHistoryEntriesFrom( Stream stream )
        {
            var entries = new List<HistoryEntry>();

            long length = stream.Length;
            var reader = new BinaryReader(stream, Encoding.Unicode);

            // Each record is a BinaryReader length-prefixed string encoded as UTF-16. Reading
            // continues until the position reaches the stream length.
            while (stream.Position < length)
            {
                string xml = reader.ReadString();

                var doc = new XmlDocument();
                doc.LoadXml(xml);

                var dataReader = new CmDataReader(doc);

                var entry = new HistoryEntry();
                dataReader.Source.ReadObject("Entry", entry, true);
                entries.Add(entry);
            }

            return entries;
        }

        public List<HistoryEntry> ReadHistoryEntries()
        {
            // A missing file and a null read both yield an empty list rather than an error.
            if (!CmUserFileAccess.FileAccessLayer.FileExists(PathName))
            {
                return new List<HistoryEntry>();
            }

            byte[] data = CmUserFileAccess.FileAccessLayer.ReadFile(PathName);
            if (data == null)
            {
                return new List<HistoryEntry>();
            }

            using (var stream = new MemoryStream(data))
            {
                return ReadHistoryEntriesFrom(stream);
            }
        }

        #endregion

    }// class

}// namespace
