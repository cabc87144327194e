using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result information about a specific device.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class InstrumentInformation
    {
        /// <summary>
        /// Ctor for serialization.
        /// </summary>
        private InstrumentInformation()
        {}

        #region Constructor

        /// <summary>
        /// Ctor in consumer land.
        /// </summary>
        /// <param name="identification">the device identification</param>
        /// <param name="instrumentData">the instrument data</param>
        public InstrumentInformation(DeviceIdentification identification,CmInstrumentData instrumentData)
        {
            // Both arguments are required; only RunHeader, AutoFilters and RetentionTimes may be
            // left unset.
            if (identification == null)
            {
                throw new ArgumentNullException("identification");
            }
            if (instrumentData == null)
            {
                throw new ArgumentNullException("instrumentData");
            }

            // The passed objects are kept as they are, not cloned, so later changes by the caller
            // show up here.
            Identification = identification;
            InstrumentData = instrumentData;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="RunHeader"/>.
        /// </summary>
        [DataMember]
        public CmRunHeader RunHeader { get; set; }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification Identification { get; set; }

        /// <summary>
        /// Gets or sets a list of autofilters.
        /// </summary>
        [DataMember]
        public List <string> AutoFilters { get; set; }

        /// <summary>
        /// Gets or sets the instrument data.
        /// </summary>
        [DataMember]
        public CmInstrumentData InstrumentData { get; set; }

        /// <summary>
        /// Gets or sets the retention times.
        /// </summary>
        [DataMember]
        public double[] RetentionTimes{ get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether this instrument is a mass calibrator.
        /// </summary>
        [DataMember]
        public bool IsMCA{ get; set; }

        #endregion
    }
}
