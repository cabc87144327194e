/*
 * Carries an array of FileSpectrumData for a file, identified through RawFileCommandBase, together
 * with a transaction id. Neither value is checked.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddSpectraCommand : RawFileCommandBase
    {
        public AddSpectraCommand(FileIdentification file, 
                                 Guid transactionId,
                                 FileSpectrumData[] spectrumData)
            : base(file)
        {
            TransactionId = transactionId;
            // Only the array reference is stored, so later changes to its elements by the caller
            // show in this command.
            FileSpectrumDatas = spectrumData;
        }

        [DataMember]
        public FileSpectrumData[] FileSpectrumDatas { get; set; }

        [DataMember]
        public Guid TransactionId { get; set; }
    }
}
