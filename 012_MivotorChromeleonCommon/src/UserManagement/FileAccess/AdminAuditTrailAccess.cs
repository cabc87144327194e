using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization.ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    /// <summary>
    /// This class reads/writes files with admin audit trail records.
    /// Files are stored in the *.CmAdminAuditTrail file format. These are binary files containing concatenated blocks
    /// (each block is a protobuf serialization result of an <see cref="AdminAuditTrailRecord"/> object, preceded by a 4-byte integer length).
    /// The file name ist generated as year_month.CmAdminAuditTrail, with month being a 1-based month number.
    /// </summary>
    public class AdminAuditTrailAccess
    {
        public const string FILE_EXTENSION = "CmAdminAuditTrail";

        private const int DATA_LENGTH_WARNING_LIMIT = 100*1000; // 100 kB
        private const int DATA_LENGTH_LIMIT = 10*1000*1000; // 10 MB
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(AdminAuditTrailAccess));

        private string m_Directory;
        private ICmUserFileAccessLayer m_FileAccessLayer;
        private readonly Object m_SyncSlot = new Object();

        #region Construction and Destruction
        public AdminAuditTrailAccess(string directory, ICmUserFileAccessLayer fileAccess)
        {
            if (String.IsNullOrEmpty(directory))
            {
                // An empty string is also rejected here, although the exception type names only
                // null.
                throw new ArgumentNullException("directory");
            }

            m_Directory = directory;
            m_FileAccessLayer = fileAccess;
        }

        public AdminAuditTrailAccess(string directory) : this(directory, null)
        {
        }
        #endregion

        #region Public Properties
        public ICmUserFileAccessLayer FileAccess
        {
            // Resolved on every access, so when no layer was given in the constructor, the shared
            // CmUserFileAccess layer in effect at that moment is used.
            get { return m_FileAccessLayer ?? CmUserFileAccess.FileAccessLayer; }
        }

        public string AuditTrailDirectory
        {
            get { return m_Directory; }
            set { m_Directory = value; }
        }
        #endregion

        #region file name processing
        private static string BuildFilePathName(int year, int month, bool includeExtension)
        {
            if (includeExtension)
                return String.Format(CultureInfo.InvariantCulture, "{0}_{1}.{2}", year, month, FILE_EXTENSION);
            return String.Format(CultureInfo.InvariantCulture, "{0}_{1}", year, month);
        }

        private static string BuildFilePathName(DateTimeOffset time, bool includeExtension)
        {
            // A zero-tick timestamp means the record carries no time, so it is filed under the
            // current month.
            if (time.Ticks == 0)
                time = DateTimeOffset.Now;
            // File names always use the UTC month, so a local late-evening record can go into the
            // next month's file; reading uses the same UTC month index.
            DateTimeOffset timeUTC = time.ToUniversalTime();
            string result = BuildFilePathName(timeUTC.Year, timeUTC.Month, includeExtension);
            return result;
        }

        private class ATFileInfo
        {
            public ATFileInfo(int year, int month, string filePathName)
            {
                Year = year;
                Month = month;
                YearMonthIndex = ComputeYearMonthIndex(year, month);
                FilePathName = filePathName;
            }

            public string FilePathName { get; set; }
            public int Year { get; set; }
            public int Month { get; set; }
            public int YearMonthIndex { get; set; }

            public static int ComputeYearMonthIndex(int year, int month)
            {
#pragma warning disable 0219
                // Months are counted in one continuous sequence so that neighbouring years compare
                // correctly, e.g. 2023/12 gives 24287 and 2024/1 gives 24288.
                int result = 12 * year + month - 1;
#pragma warning restore 0219
                return result;
            }

            public static int ComputeYearMonthIndex(DateTimeOffset time)
            {
                DateTimeOffset timeUTC = time.ToUniversalTime();
#pragma warning disable 0219
                int result = ComputeYearMonthIndex(timeUTC.Year, timeUTC.Month);
#pragma warning restore 0219
                return result;
            } 
        }

        private class ATFileInfoComparer : IComparer<ATFileInfo>
        {
            private static int GetYearMonthIndex(ATFileInfo fi)
            {
                if (fi == null)
                    return 0;
                return fi.YearMonthIndex;
            }

            public int Compare(ATFileInfo x, ATFileInfo y)
            {
                int index1 = GetYearMonthIndex(x);
                int index2 = GetYearMonthIndex(y);
                // The order is reversed on purpose so that sorting puts the newest month first; a
                // null entry counts as index 0 and sorts last.
                if (index1 < index2)
                    return 1;
                if (index1 > index2)
                    return -1;
                return 0;
            }
        }

        /// <summary>
        /// Parses the time stamp format from the given file name. The file name must be in the format
        /// YYYY_MM.CmAdminAuditTrail
        /// </summary>
        /// <returns>true iff file name has desired format</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        private static bool ParseFilePathName(string filePathName, out int month, out int year)
        {
            // initialize output parameters
            month = 0;
            year = 0;

            // check extension
            string ext = Path.GetExtension(filePathName);
            if (String.IsNullOrEmpty(ext) || !ext.Equals("." + FILE_EXTENSION, StringComparison.InvariantCultureIgnoreCase))
                return false;

            // split file name
            string name = Path.GetFileNameWithoutExtension(filePathName);
            var tokens = name.Split('_');
            if (tokens.Length != 2)
                return false;

            //parse integers
            if (!Int32.TryParse(tokens[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out year) ||
                !Int32.TryParse(tokens[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out month))
                return false;

            //validate file name
            if (!name.Equals(BuildFilePathName(year, month, false), StringComparison.InvariantCultureIgnoreCase))
                return false;

            // file name is valid
            return true;
        }
        #endregion

        #region file content processing
        /// <summary>
        /// Unpacks the file content (see <see cref="FILE_EXTENSION"/>) adding each contained record to the result list, if it matches the filter
        /// </summary>
        private static void UnpackFileContent(byte[] fileContent, List<AdminAuditTrailRecord> result, AdminAuditTrailFilter filter)
        {
            if (fileContent == null || fileContent.Length < 1)
                return;

            using (var stream = new MemoryStream(fileContent, false))
            {
                using (var reader = new BinaryReader(stream))
                {
                    // Blocks are read until the stream is exhausted; a file cut off inside a block
                    // makes the read throw, and the caller turns that into an error record for the
                    // whole file.
                    while (stream.Position < stream.Length)
                    {
                        // read record block length
                        var length = reader.ReadInt32();
                        // A length of zero or less, or of 10 MB or more, is treated as corruption
                        // instead of allocating a huge buffer; this aborts the remaining blocks of
                        // the file.
                        if (length < 1 || length >= DATA_LENGTH_LIMIT)
                            throw new InvalidDataException("Invalid history record block length: " + length);

                        // read record block data
                        byte[] blockData = reader.ReadBytes(length);
                        var record = ProtoBufImpl.DeserializeFromMemory<AdminAuditTrailRecord>(blockData);

                        // add record to result
                        if (filter == null || filter.Matches(record))
                        {
                            result.Add(record);
                        }
                    } // end while ( position < length )
                } // end using reader
            } // end using stream
        }
        #endregion

        #region Reading
        /// <summary>
        /// Reads a single file, and optionally filters its content.
        /// </summary>
        /// <param name="result">the function will add to the list all data read from the file</param>
        /// <param name="fi">information on the file to read</param>
        /// <param name="filter">the filter criteria to apply; null to read all file data.</param>
        private void ReadFileContent(List<AdminAuditTrailRecord> result, ATFileInfo fi, AdminAuditTrailFilter filter)
        {
            // Any failure, including a corrupt block, is logged and reported as one record, so a
            // single bad file does not stop the other months from being read.
            try
            {
                var content = FileAccess.ReadFile(fi.FilePathName);
                UnpackFileContent(content, result, filter);
            }
            catch (Exception e)
            {
                s_Log.ErrorFormat("Error reading audit trail file \"{0}\": {1}\n{2}",
                    fi.FilePathName, e.Message, e.StackTrace);

                // add error entry to user (do not throw)
                var errorRecord = new AdminAuditTrailRecord();
                // The error entry is stamped at the start of the file's month in UTC so that it
                // sorts with that month's records.
                errorRecord.TimeStamp = new DateTimeOffset(fi.Year, fi.Month, 1, 0, 0, 0, new TimeSpan(0));
                errorRecord.SetCustomFieldValue("Error", "Error reading audit trail file.");
                errorRecord.SetCustomFieldValue("File Name", fi.FilePathName);
                errorRecord.SetCustomFieldValue("Exception", e.Message);
                result.Add(errorRecord);
            }
        }

        public List<AdminAuditTrailRecord> Read(AdminAuditTrailFilter filter, out DateTimeOffset? earliestIncludedDay)
        {
            earliestIncludedDay = null;
            var result = new List<AdminAuditTrailRecord>();

            bool filterFrom = filter != null && filter.FilterByTimeFrom;
            bool filterTo = filter != null && filter.FilterByTimeTo;
            // Only whole months are pre-selected here; the exact time bounds are applied per
            // record by the filter.
            int indexFrom = filterFrom ? ATFileInfo.ComputeYearMonthIndex(filter.TimeFrom) : Int32.MinValue;
            int indexTo = filterTo ? ATFileInfo.ComputeYearMonthIndex(filter.TimeTo) : Int32.MaxValue;
            int maximumNumberOfRecords = (filter == null) ? 0 : filter.LimitNumberOfRecords;

            // The lock serialises reads with appends from Write on this instance only; other
            // instances or processes are not covered.
            lock (m_SyncSlot)
            {
                // A missing directory means no records have been written yet, not an error.
                if (!FileAccess.DirectoryExists(m_Directory))
                    return result;

                var files = new List<ATFileInfo>();
                var list = FileAccess.GetFilesOfDirectory(m_Directory);
                foreach (var filePathName in list)
                {
                    int month, year, index;
                    if (!ParseFilePathName(filePathName, out month, out year))
                        continue;

                    index = ATFileInfo.ComputeYearMonthIndex(year, month);
                    if (index < indexFrom || index > indexTo)
                        continue;

                    files.Add(new ATFileInfo(year, month, filePathName));
                }

                // With no explicit cap, reading stops once 10000 records (a tenth of the warning
                // limit) have been collected.
                const int minNoOfRecords = DATA_LENGTH_WARNING_LIMIT / 10;

                // Now sort files by month/year descending.
                files.Sort(new ATFileInfoComparer());
                foreach (var fi in files)
                {
                    ReadFileContent(result, fi, filter); // this call already limits to filter criteria if relevant for performance
                    // Files are read newest first, so stopping here skips the older months without
                    // opening them.
                    if ((maximumNumberOfRecords > 0 && result.Count >= maximumNumberOfRecords) || result.Count >= minNoOfRecords)
                    {
                        // when there are enough records, return them
                        if (maximumNumberOfRecords > 0 && result.Count > maximumNumberOfRecords)
                        {
                            // correct number of records to read case maximum number of records is explicitely specified
                            result = new List<AdminAuditTrailRecord>(AdminAuditTrailFilter.LimitRecordCount(result, maximumNumberOfRecords));
                        }
                        // When an explicit cap already brought the count down to 10000 or fewer,
                        // no trimming to whole days happens and earliestIncludedDay stays null.
                        if (result.Count <= minNoOfRecords)
                            break; // in this case, we have no earliestIncludedDay to return (null).

                        // Trims to whole days so that a day is never returned in part;
                        // earliestIncludedDay tells the caller where the result begins.
                        result = new List<AdminAuditTrailRecord>(AdminAuditTrailFilter.LimitRecordCountByFullDays(result, minNoOfRecords, out earliestIncludedDay));
                        break;
                    } // end if ((maximumNumberOfRecords > 0 && result.Count >= maximumNumberOfRecords) || result.Count >= minNoOfRecords)
                } // end foreach (files)
            } // end lock

            return result;
        } // end function

        public List<AdminAuditTrailRecord> Read(AdminAuditTrailFilter filter)
        {
            DateTimeOffset? earliestIncludedDay;
            return Read(filter, out earliestIncludedDay);
        }

        public static IEnumerable<AdminAuditTrailRecord> ReadFromData(byte[] data)
        {
            var result = new List<AdminAuditTrailRecord>();
            UnpackFileContent(data, result, null);
            return result;
        }
        #endregion

        #region Writing

        public void Write(AdminAuditTrailRecord record)
        {
            if (record == null)
                return;
            lock (m_SyncSlot)
            {
                // Creates up to two parent levels first, so the code relies on being at most three
                // levels below an existing directory.
                if (!FileAccess.DirectoryExists(AuditTrailDirectory))
                {
                    // create directory...

                    // this must be the AuditTrail directory,
                    // since when accessing via CM, the protector is doing this.
                    // without protector, it still works for e.g. unit tests
                    var systemDir = Path.GetDirectoryName(AuditTrailDirectory);
                    if (!FileAccess.DirectoryExists(systemDir))
                    {
                        var protectDir = Path.GetDirectoryName(systemDir);
                        if (!FileAccess.DirectoryExists(protectDir))
                        {
                            s_Log.Info("Creating audit trail directory: " + protectDir);
                            FileAccess.CreateDirectory(protectDir);
                        }

                        s_Log.Info("Creating audit trail directory: " + systemDir);
                        FileAccess.CreateDirectory(systemDir);
                    }

                    s_Log.Info("Creating audit trail directory: " + AuditTrailDirectory);
                    FileAccess.CreateDirectory(AuditTrailDirectory);
                }


                // determine file name for data
                var year_month_fileName = BuildFilePathName(record.TimeStamp, true);

                // write
                using (var memoryStream = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(memoryStream))
                    {
                        // serialize data
                        var recordData = ProtoBufImpl.SerializeToMemory(record);

                        // write block
                        var recordSize = recordData.Length;
                        s_Log.DebugFormat("Writing audit trail record of size {0} bytes.", recordSize);
                        // The 4-byte little-endian length prefix written by BinaryWriter is
                        // exactly what UnpackFileContent reads back with ReadInt32.
                        writer.Write(recordSize);
                        writer.Write(recordData);

                        // append binary block to file
                        FileAccess.AppendToFile(Path.Combine(AuditTrailDirectory, year_month_fileName), memoryStream.ToArray());
                    }
                }
            }
        }

        public void Write(IEnumerable<AdminAuditTrailRecord> records)
        {
            if (records == null)
                return;
            foreach (var record in records)
            {
                // Each record takes the lock on its own, so reads can interleave between records
                // of one batch.
                Write(record);
            }
        }

        #endregion
    }
}
