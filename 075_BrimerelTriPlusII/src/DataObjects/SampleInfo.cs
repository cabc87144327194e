using Ctc.Palplus.Integration.Driver;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Run state for one sequence or command. The barcode parameter dictionaries start null, unlike
    /// the other collections, so readers must check them before use.
    /// </summary>
    [Serializable]
    [XmlRoot("SampleInfo")]
    public class SampleInfo : ValueObjectBase
    {
        /// <summary>
        /// barcode parameter defined in method
        /// </summary>
        public IDictionary<string, DataValue> BarcodeMethodParameters;

        /// <summary>
        /// barcode parameter defined in sample
        /// </summary>
        public IDictionary<string, DataValue> BarcodeSampleParameters;

        /// <summary>
        /// define the sequence parameter
        /// </summary>
        public SampleDef SampleDef = new SampleDef();

        /// <summary>
        /// sample result
        /// </summary>
        public SampleResultData SampleResultData = new SampleResultData();

        /// <summary>
        /// Barcode script name
        /// </summary>
        public string BarcodeScriptName = string.Empty;

        /// <summary>
        /// barcode method script
        /// </summary>
        public string BarcodeMethodScript = string.Empty;

        /// <summary>
        /// Done sample
        /// </summary>
        public List<string> DoneSampleIDs = new List<string>();
        /// <summary>
        /// These flags are plain fields with no logic here. Reset clears only some of them, so
        /// IsRunOfflineForXcaliburSequence, IsHasErrorInSequenceRun and both IsPreviousSample flags
        /// keep their values across a reset.
        /// </summary>
        public bool IsExclusive;
        public bool IsRunningXcaliburSequence;
        public bool IsNotInSequenceRun;
        public bool IsRunOfflineForXcaliburSequence;
        public bool IsHasErrorInSequenceRun;
        public bool IsPreviousSampleInjected;
        public bool IsPreviousSampleDone;
        public bool IsRunningBatch;

        /// <summary>
        /// xcalibur batch index
        /// </summary>
        public int CurrentSampleIndexInChromcardSequence = 0;
        public bool IsOfflineCommand;

        /// <summary>
        /// save detail sample info
        /// </summary>
        public IDictionary<string, SampleInfoValue> SampleInfoValueDic = new Dictionary<string, SampleInfoValue>();

        /// <summary>
        /// error message
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// the error at last sample
        /// </summary>
        public string LastRunError = string.Empty;

        /// <summary>
        /// whether is MHE method
        /// </summary>
        public bool IsMHEMethod;

        /// <summary>
        /// repetition
        /// </summary>
        public int Repetition = 1;

        /// <summary>
        /// Reset Sample info
        /// </summary>
        public void Reset()
        {
            // Reset leaves SampleResultData, ErrorMessage, LastRunError, the barcode fields and
            // the flags noted above unchanged. Results and errors therefore outlive a sample-state
            // reset.
            SampleDef.Reset();
            DoneSampleIDs.Clear();
            SampleInfoValueDic.Clear();
            IsExclusive = false;
            IsMHEMethod = false;
            // Repetition goes back to 1, not 0, matching its initial value.
            Repetition = 1;
            IsRunningXcaliburSequence = false;
            IsNotInSequenceRun = false;
            IsRunningBatch = false;
            CurrentSampleIndexInChromcardSequence = 0;
            IsOfflineCommand = false;
        }
    }
}
