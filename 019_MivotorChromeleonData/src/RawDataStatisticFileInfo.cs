/*
 * Mutable record for one raw data file; RawDataStatisticExtensions filters on InterfaceType and
 * sums Size by ErrorCode.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    public class RawDataStatisticFileInfo
    {
        public bool Exists { get; set; }
        public RawFileStatisticErrorCode ErrorCode { get; set; }
        public long Size { get; set; }
        public string FileId { get; set; }
        public Type ClassType { get; set; }
        public Type InterfaceType { get; set; }
    }
}
