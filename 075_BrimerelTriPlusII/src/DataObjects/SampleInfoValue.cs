using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Scheduled;
using System;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Sample Information: every vial or barcode has one SampleInfoValue to save the specified data
    /// The parameters are saved here, instead of PalPlusDriverData.SampleDefs
    /// </summary>
    [Serializable]
    [XmlRoot("SampleInfo")]
    public class SampleInfoValue : ValueObjectBase
    {
        /// <summary>
        /// palpus's state
        /// </summary>
        public PalPlusSampleState SampleState;

        /// <summary>
        /// has completed or not
        /// </summary>
        public bool HasCompleted;

        /// <summary>
        /// has error or not
        /// </summary>
        public bool HasError;

        /// <summary>
        /// result state
        /// </summary>
        public PalPlusSampleResult ResultState;

        /// <summary>
        /// save result of current running vial/barcode
        /// </summary>
        public object Result;

        /// <summary>
        /// error message
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// execution log
        /// </summary>
        public string ExecutionLog = string.Empty;
    }
}
