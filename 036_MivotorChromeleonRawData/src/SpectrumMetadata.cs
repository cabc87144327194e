using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary><para>Stores additional properties that description a
    /// <see cref="Spectrum"/>.</para></summary>
    public class SpectrumMetadata : ICloneable
    {
        #region Construction

        /// <summary>Initializes a new instance of the SpectrumMetadata class.</summary>
        public SpectrumMetadata()
        {
        }

        /// <summary>Initializes a new instance of the SpectrumMetadata class
        /// with the specified <see cref="RetentionTime"/> .</summary>
        /// <param name="retentionTime">The retention time.</param>
        public SpectrumMetadata(double retentionTime)
        {
            m_RetentionTime = retentionTime;
        }

        /// <summary>Initializes a new instance of the SpectrumMetadata class
        /// with the specified <see cref="RetentionTime"/>,
        /// <see cref="ScanAxis"/> and <see cref="SignalAxis"/> .</summary>
        /// <param name="retentionTime">The retention time.</param>
        /// <param name="scanAxis">The scan axis.</param>
        /// <param name="signalAxis">The signal axis.</param>
        public SpectrumMetadata(double retentionTime, IAxis scanAxis, IAxis signalAxis)
        {
            if (scanAxis == null)
            {
                throw new ArgumentNullException("scanAxis");
            }
            if (signalAxis == null)
            {
                throw new ArgumentNullException("signalAxis");
            }

            m_RetentionTime = retentionTime;
            // "as Axis" gives null for IAxis implementations that are not Axis, even though null
            // was rejected above.
            m_ScanAxis      = scanAxis as Axis;
            m_SignalAxis    = signalAxis as Axis;
        }

        /// <summary>Initializes a new instance of the SpectrumMetadata class
        /// copying the given spectrum.</summary>
        /// <param name="spectrum">The spectrum.</param>
        public SpectrumMetadata(ISpectrum spectrum)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }

            m_RetentionTime            = spectrum.RetentionTime;
            m_ScanAxis                 = spectrum.ScanAxis as Axis;
            // Reading SignalAxis on a Spectrum may trigger its signal range calculation. The axes
            // and items are shared with the source, not copied.
            m_SignalAxis               = spectrum.SignalAxis as Axis;
            m_IntegrationTime          = spectrum.IntegrationTime;
            m_ReferenceScanAxisValue   = spectrum.ReferenceScanAxisValue;
            m_ReferenceBandwidth       = spectrum.ReferenceBandwidth;
            m_Comment                  = spectrum.Comment;

            // Copy all additional data
            if (spectrum.AdditionalMetadata != null)
            {
                foreach (var item in spectrum.AdditionalMetadata.Values)
                {
                    // Add throws if two items share a ShortName.
                    m_AdditionalData.Add(item.ShortName, item);
                }
            }
        }

        /// <summary>Initializes a new instance of the SpectrumMetadata class
        /// copying the given SpectrumMetadata.</summary>
        /// <param name="source">The source SpectrumMetadata.</param>
        public SpectrumMetadata(SpectrumMetadata source)
        {
            // This is a deep copy: axes and items are duplicated so changes to the copy do not
            // affect the source. A null source throws NullReferenceException here.
            m_RetentionTime            = source.RetentionTime;

            if (source.ScanAxis != null)
            {
                m_ScanAxis             = new Axis(source.ScanAxis);
            }
            if (source.SignalAxis != null)
            {
                m_SignalAxis           = new Axis(source.SignalAxis);
            }

            m_IntegrationTime          = source.IntegrationTime;
            m_ReferenceScanAxisValue   = source.ReferenceScanAxisValue;
            m_ReferenceBandwidth       = source.ReferenceBandwidth;
            m_Comment                  = source.Comment;

            // Copy all additional data
            if (source.AdditionalData != null)
            {
                foreach (var item in source.AdditionalData.Values)
                {
                    var newItem = new MetadataItem(item);
                    m_AdditionalData.Add(newItem.ShortName, newItem);
                }
            }
        }
        #endregion Construction

        #region Accessor Properties

        /// <summary>Gets or sets the retention time.</summary>
        /// <value>The retention time.</value>
        public double RetentionTime
        {
            get { return m_RetentionTime; }
            set { m_RetentionTime = value; }
        }

        /// <summary>Gets or sets the scan axis (X axis) of the spectrum.</summary>
        /// <value>The scan axis.</value>
        public Axis ScanAxis
        {
            get { return m_ScanAxis; }
            set { m_ScanAxis = value; }
        }

        /// <summary>Gets or sets the signal axis (Y axis) of the spectrum.</summary>
        /// <value>The signal axis.</value>
        public Axis SignalAxis
        {
            get { return m_SignalAxis; }
            set { m_SignalAxis = value; }
        }

        /// <summary>Gets or sets the time needed for the spectrum measurement, in minutes.</summary>
        /// <value>The time needed for the spectrum measurement, in minutes.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? IntegrationTime
        {
            get { return m_IntegrationTime; }
            set { m_IntegrationTime = value; }
        }

        /// <summary>Gets or sets the index position of the reference measurement.</summary>
        /// <value>The the time value where the reference scan has been taken.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? ReferenceScanAxisValue
        {
            get { return m_ReferenceScanAxisValue; }
            set { m_ReferenceScanAxisValue = value; }
        }

        /// <summary>Gets or sets the bandwidth of the reference measurement in nm.</summary>
        /// <value>The bandwidth of the reference measurement in nm.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? ReferenceBandwidth
        {
            get { return m_ReferenceBandwidth; }
            set { m_ReferenceBandwidth = value; }
        }

        /// <summary>Gets or sets the comment. This value can be null</summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        /// <summary>Gets a dictionary containing the known, structured metadata</summary>
        public IDictionary<string, IMetadataItem> AdditionalData
        {
            get { return m_AdditionalData; }
        }
        #endregion Accessor Properties

        #region Methods

        /// <summary>
        /// Clone the specified SpectrumMetadata.
        /// </summary>
        /// <returns>A copy of a SpectrumMetadata instance.</returns>
        public virtual object Clone()
        {
            SpectrumMetadata clone = new SpectrumMetadata(this);
            return clone;
        }
        #endregion Methods

        #region private members
        private double m_RetentionTime;
        private Axis m_ScanAxis;
        private Axis m_SignalAxis;
        private double? m_IntegrationTime;
        private double? m_ReferenceScanAxisValue;
        private double? m_ReferenceBandwidth;
        private string m_Comment;

        /// <summary>
        /// Always created, so AdditionalData is never null.
        /// </summary>
        private Dictionary<string, IMetadataItem> m_AdditionalData =  new Dictionary<string, IMetadataItem>();
        #endregion private members
    }
}
