using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Represents a result for a GetStatisticCommand.
    /// </summary>
    [DataContract(Namespace = @"http://www.mivotor.com/namespaces/chromeleon")]
    public class GetStatisticResult
    {
        /// <summary>
        /// Serialized directly as a field because the public property has no setter.
        /// </summary>
        [DataMember] private List<RawFileInformation> m_FileInfoList;

        /// <summary>
        /// Ctor
        /// </summary>
        public GetStatisticResult()
        {
            m_FileInfoList = new List<RawFileInformation>();
            // -1 marks that no file added to the total yet; the first counted file switches it to
            // 0 before adding.
            TotalBytes = -1L;
            // -1 marks that no error has been counted yet, so a result with no failing files
            // reports -1, not 0.
            ErrorCount = -1;
        }

        /// <summary>
        /// Gets or sets the total bytes of the raw files.
        /// </summary>
        [DataMember]
        public long TotalBytes { get; set; }

        /// <summary>
        /// Gets or sets the number overall errors.
        /// </summary>
        [DataMember]
        public int ErrorCount { get; set; }


        /// <summary>
        /// Gets the list of file information infos.
        /// </summary>
        public List<RawFileInformation> FileInfoList
        {
            get { return m_FileInfoList; }
        }

        /// <summary>
        /// Creates a new result from detail raw file information.
        /// </summary>
        /// <param name="rawFileInformationList">list of raw file information</param>
        /// <returns>a statistic result</returns>
        public static GetStatisticResult Create(IEnumerable<RawFileInformation> rawFileInformationList)
        {
            var result = new GetStatisticResult();
            foreach (var statusInfo in rawFileInformationList)
            {
                result.FileInfoList.Add(statusInfo);
                switch (statusInfo.ErrorCode)
                {
                    case RawFileStatisticErrorCode.PermissionError:
                        break;
                    case RawFileStatisticErrorCode.None:
                    {
                        if (result.TotalBytes == -1L)
                        {
                            // There was no raw file that could be found before, we needed to
                            // change the value from -1 to 0.
                            result.TotalBytes = 0;
                        }
                        result.TotalBytes += statusInfo.Size;
                        break;
                    }
                    default:
                    {
                        if (result.ErrorCount == -1)
                        {
                            // There was no error before, need to change the value
                            // from -1 to 0.
                            result.ErrorCount = 0;
                        }

                        result.ErrorCount += 1;
                        break;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Header type for the statistic result with no members of its own.
    /// </summary>
    [DataContract(Namespace = @"http://www.mivotor.com/namespaces/chromeleon")]
    public class GetStatisticResultHeader : ResultHeaderBase
    {

    }
}
