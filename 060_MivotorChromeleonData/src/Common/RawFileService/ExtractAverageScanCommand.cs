/*
 * Requests one averaged scan for a device in a file, built either from a contiguous scan-number
 * range with a filter and mass options or from an explicit list of scan numbers. Each constructor
 * sets only the members of its own form, so the other form's members stay null: ScanNumbers in the
 * range form, and ScanNumberRange, Filter and MassOptions in the list form. The setters are
 * private, so the request is fixed once it is built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;


namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractAverageScanCommand:RawFileCommandBase
    {
        public ExtractAverageScanCommand(FileIdentification fileId, DeviceIdentification deviceIdentification, IRange<int> scanNumberRange,
            string filter, CmMassOptions massOptions, double delayTime)
            :base(fileId)
        {
            // Only the range itself is required; deviceIdentification, filter and massOptions may
            // each be null.
            if(scanNumberRange==null)
            {
                throw new ArgumentNullException("scanNumberRange");
            }
            DeviceIdentification = deviceIdentification;
            // Any other IRange<int> is copied into a Range<int>, so the range is always sent.
            ScanNumberRange = scanNumberRange as Range<int> ?? new Range<int>(scanNumberRange.Minimum, scanNumberRange.Maximum);
            Filter = filter;
            MassOptions = massOptions;
            DelayTime = delayTime;
        }
        
        public ExtractAverageScanCommand(FileIdentification fileId, DeviceIdentification deviceIdentification, IEnumerable<int> scanNumbers, double delayTime)
            : base(fileId)
        {
            if(scanNumbers==null)
            {
                throw new ArgumentNullException("scanNumbers");
            }
            DeviceIdentification = deviceIdentification;
            // The sequence is stored as given and is not copied into a list, so a lazy sequence is
            // only enumerated when something later reads ScanNumbers.
            ScanNumbers = scanNumbers;
            DelayTime = delayTime;
        }
        [DataMember]
        public DeviceIdentification DeviceIdentification
        {
            get;
            private set;
        }

        [DataMember]
        public Range<int> ScanNumberRange
        {
            get;
            private set;
        }
        [DataMember]
        public IEnumerable<int> ScanNumbers
        {
            get;
            private set;
        }

        [DataMember]
        public string Filter
        {
            get;
            private set;
        }
        [DataMember]
        public CmMassOptions MassOptions
        {
            get;
            private set;
        }
        [DataMember]
        public double DelayTime
        {
            get;
            private set;
        }
    }
}
