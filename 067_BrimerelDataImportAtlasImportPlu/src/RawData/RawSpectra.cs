/*
 * Exposes an IRawDataSpectra as a sequence of spectra. The enumerator walks spectrum indexes from
 * 1 to the count captured at construction and converts each index to a retention time. It fetches
 * the spectrum at that time and wraps it in a RawSpectrum, which rescales time and signal.
 * GetMetadata separately builds a spectral field description with fixed axis units from the
 * channel entries.
 */
#region Using Directives

using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

using DS2KRIOLib;

using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal sealed class RawSpectra : Raw3DBase
    {
        #region Fields (2)

        private readonly int m_Count;

        private IRawDataSpectra m_RawDataSpectra;

        #endregion Fields (2)

        #region Constructors (1)

        public RawSpectra(IRawDataSpectra rawDataSpectra)
        {
            m_RawDataSpectra = rawDataSpectra;
            // The count is copied once, so enumerators use the number of spectra present at
            // construction.
            m_Count = rawDataSpectra.Count;
        }

        #endregion Constructors (1)

        #region Methods (4)

        // Public Methods (4) 

        /// <summary>
        /// Retrieves an enumerator for the 3D data.
        /// </summary>
        /// <returns>An enumerator.</returns>
        public override Raw3DBase.Raw3DEnumeratorBase GetEnumerator()
        {
            return (new RawSpectraEnumerator(m_RawDataSpectra, m_Count));
        }

        public override SpectralFieldMetadata GetMetadata(ChannelData channelData)
        {
            cfs_channel_data channelEntries = channelData.ChannelEntries;

            // A missing channel name falls back to Spectra before the name is sanitised with the
            // plugin's separator; a missing detector description becomes empty.
            string channelName = channelEntries.channel_name ?? "Spectra";
            string detectorDescription = channelEntries.detector_descr ?? string.Empty;

            var metaData = new SpectralFieldMetadata()
            {
                ScanAxis = new Axis(),
                SignalAxis = new Axis(),
                TimeAxis = new Axis()
            };

            metaData.ScanAxis.Unit = "nm";
            metaData.ScanAxis.Quantity = "Wavelength";
            metaData.SignalAxis.Unit = "AU";
            metaData.SignalAxis.Quantity = "Absorbtion";
            metaData.TimeAxis.Unit = "min";
            metaData.TimeAxis.Quantity = "Time";
            metaData.DetectorDevice = detectorDescription;
            // The device ID is formatted with the invariant culture, so the driver ID text does
            // not vary by locale.
            metaData.DriverId = channelEntries.device_id.ToString(CultureInfo.InvariantCulture);
            metaData.Name = DataItemArgumentTester.SanitiseItemName(channelName, ItemTypeId.SpectralField, Properties.Resources.AtlasImportPlugin_NameSeparator);
            metaData.IsFinished = true;
            metaData.IsTimeContinuous = true;
            metaData.DetectorSerialNumber = null;

            return (metaData);
        }

        /// <summary>
        /// Dropping this reference leaves existing enumerators holding their own reference to the
        /// spectra source.
        /// </summary>
        public override void Dispose()
        {
            m_RawDataSpectra = null;
        }

        #endregion Methods (4)

        /// <summary>
        /// Each MoveNext creates a new RawSpectrum. Current is null before the first call and after
        /// Reset, and it keeps the last spectrum once the end is reached.
        /// </summary>
        internal class RawSpectraEnumerator : Raw3DBase.Raw3DEnumeratorBase
        {
            #region Fields (4)

            private readonly int m_Count;

            private Raw2DBase m_Current;

            private int m_Index;

            private IRawDataSpectra m_RawDataSpectra;

            #endregion Fields (4)

            #region Constructors (1)

            public RawSpectraEnumerator(IRawDataSpectra rawDataSpectra, int count)
            {
                m_RawDataSpectra = rawDataSpectra;
                m_Count = count;

                m_Index = 0;
                m_Current = null;
            }

            #endregion Constructors (1)

            #region Properties (1)

            public override Raw2DBase Current
            {
                get { return (m_Current); }
            }

            #endregion Properties (1)

            #region Methods (4)

            // Public Methods (4) 

            public override bool MoveNext()
            {
                m_Index++;
                if (m_Index <= m_Count)
                {
                    int retPosition;
                    double retInjectTime;

                    // The position and injection-time outputs are not used. Only the retention
                    // time feeds the spectrum lookup, and the same time is passed to RawSpectrum
                    // for its metadata.
                    var rt = m_RawDataSpectra.IndexToRetentionTime(m_Index, out retPosition);
                    var rawTrace = m_RawDataSpectra.GetSpectrumAtRT(rt, out retInjectTime);
                    m_Current = new RawSpectrum(rawTrace, rt);
                    return (true);
                }
                return (false);
            }

            public override void Reset()
            {
                m_Index = 0;
                m_Current = null;
            }

            public override void Dispose()
            {
                m_RawDataSpectra = null;
            }

            #endregion Methods (4)
        }
    };
}
