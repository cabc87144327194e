/*
 * Turns raw photodiode-array data into spectra for a DDK PDA channel. CreateChannel must run
 * first: it builds the channel, sets locked default properties and hooks the acquisition events,
 * and later methods use m_3DChannel without a null check. For each data package, ReadPackageHeader
 * checks the 3D header and derives the frame layout and a smoothing spline from the header and the
 * current wavelength properties. ComputePackageAndSendPointsToDdk then cuts the buffered floats
 * into frames, smooths each one onto the configured wavelength grid, scales it to integers and
 * sends it. m_LastTimeStamp carries the last demo-mode time across packages, and acquisition start
 * and demo header updates reset it to zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;
using Unit = Mivotor.Common.PhysicalUnits.Unit;

namespace Talrelor.Acquity.Driver
{
	[CLSCompliant (false)]
    internal class Acquity3DChannel : AcquityChannel
	{
		#region Members
		/// <summary>
		/// Wavelengths in nm are multiplied by this before they go to the spline, so 190 nm is
		/// passed as 19000 (units of 0.01 nm).
		/// </summary>
		private const int ConvertNmToPointZeroOneNmUnit = 100;
		/// <summary>
		/// Set from the header's X unit each time a header is read; if no mapping matches, it keeps
		/// its earlier value.
		/// </summary>
		private double m_TimeConversionFactor;
		private IPDAChannel m_3DChannel;
		/// <summary>
		/// Last timestamp in ms sent in demo mode. Zero means nothing has been sent since the last
		/// reset, which stops the demo offset correction from firing.
		/// </summary>
		private int m_LastTimeStamp;
		readonly ChannelConfig m_Config;
		private readonly AcquityDetectorDevice m_Detector;
		private CmHelpers.SmoothingSpline m_SmoothingSpline;
		/// <summary>
		/// Bytes per frame. While it is zero or less, ComputePackageAndSendPointsToDdk returns
		/// without reading the buffer.
		/// </summary>
		private int m_MinBufferLength;
		/// <summary>
		/// One less than the number of output wavelengths, so arrays built from it have length
		/// m_NumberOfSpectra + 1.
		/// </summary>
		private int m_NumberOfSpectra;
		/// <summary>
		/// Floats per frame: one retention time followed by the absorbance values from the header.
		/// </summary>
		private int m_NumberOfDataPointsPerSpectrum;
		#endregion Members

		#region Constructor
		public Acquity3DChannel(AcquityDriver driver, ChannelConfig config, IAcquityDevice owner)
			: base(driver, config, owner)
		{
			m_Config = config;
			// Only a detector owner can supply a diode count in CreateChannel; for any other owner
			// m_Detector stays null.
			if (owner != null && owner is AcquityDetectorDevice)
			{
				m_Detector = owner as AcquityDetectorDevice;
			}
		}
		#endregion Constructor

		#region IAcquityChannel Members

		/// <summary>
		/// Creates the detector channel.
		/// </summary>
		public override void CreateChannel(string channelName, IDevice parentDevice)
		{
			if (m_Config == null)
			{
				return;
			}

			if (Ddk == null)
			{
				return;
			}

			ITypeDouble wavelengthType;
			// Resolution (bunch width) may range from 1.2 to 12 nm, shown with one decimal.
			ITypeDouble resolutionType = Ddk.CreateDouble(1.2f, 12, 1);
			// With no signal configuration, the wavelength range is unbounded and the default
			// diode count is used.
			if (m_Config.Signal == null)
			{
				wavelengthType = Ddk.CreateDouble(float.MinValue, float.MaxValue, 2);
				wavelengthType.Unit = Resources.UNIT_NanoMeter;
				m_3DChannel = Ddk.CreatePDAChannel(channelName,
												   HelpText,
												   wavelengthType,
												   wavelengthType,
												   wavelengthType,
												   resolutionType,
												   Defines.SNumberOfDiodes,
												   PDAWriteMode.DdkTransposeChangedData);
			}
			else
			{
				wavelengthType = Ddk.CreateDouble(m_Config.Signal.MinVal, m_Config.Signal.MaxVal, m_Config.Signal.Digits);
				wavelengthType.Unit = m_Config.Signal.Unit;
				int numberOfDiodes = Defines.SNumberOfDiodes;
				// The detector's diode count replaces the default only when it is positive.
				if (m_Detector != null && m_Detector.NumberOfDiodes() > 0)
				{
					numberOfDiodes = m_Detector.NumberOfDiodes();
				}
				m_3DChannel = Ddk.CreatePDAChannel(channelName,
												   HelpText,
												   wavelengthType,
												   wavelengthType,
												   wavelengthType,
												   resolutionType,
												   numberOfDiodes,
												   PDAWriteMode.DdkTransposeChangedData);
			}

			if (parentDevice != null)
			{
				m_3DChannel.SetOwner(parentDevice);
			}

			// Set event handlers
			m_3DChannel.OnDataFinished += OnDataFinished;
		    // These handlers are detached again in Dispose.
		    m_3DChannel.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;
		    m_3DChannel.AcquisitionOffCommand.OnCommand += OnAcquisitionOff;

			//disable online edit
			m_3DChannel.MinimumWavelengthProperty.Writeable = false;
            m_3DChannel.MinimumWavelengthProperty.AuditLevel = AuditLevel.Device;
		    // 190 to 500 nm stays the range until UpdateChannelProperties or demo header data
		    // replaces it. These values later decide how many spectra are computed.
		    m_3DChannel.MinimumWavelengthProperty.Update(190);
		    m_3DChannel.MaximumWavelengthProperty.Writeable = false;
            m_3DChannel.MaximumWavelengthProperty.AuditLevel = AuditLevel.Device;
            m_3DChannel.MaximumWavelengthProperty.Update(500); 

            m_3DChannel.SignalFactorProperty.Writeable = false;
            m_3DChannel.SignalFactorProperty.AuditLevel = AuditLevel.Connection;
            // Factor 1 over divisor 10 is only a starting value;
            // UpdateTimeStepFactorAndStepProperties replaces it when a positive sampling rate
            // arrives.
            m_3DChannel.TimeStepFactorProperty.Update(1);
		    m_3DChannel.TimeStepFactorProperty.Writeable = false;
            m_3DChannel.TimeStepFactorProperty.AuditLevel = AuditLevel.Connection;
		    m_3DChannel.TimeStepDivisorProperty.Update(10);
			m_3DChannel.TimeStepDivisorProperty.Writeable = false;
            m_3DChannel.TimeStepDivisorProperty.AuditLevel = AuditLevel.Connection;
			// The default bunch width of 4.6 nm is also the wavelength step used to count spectra
			// and to drive the spline.
			m_3DChannel.BunchWidthProperty.Update(4.6);
			m_3DChannel.BunchWidthProperty.Writeable = false;
			m_3DChannel.ReferenceBandwidthProperty.Writeable = false;
			m_3DChannel.ReferenceWavelengthProperty.Writeable = false;

			m_3DChannel.AcquisitionStateProperty.Update(0);
			m_3DChannel.PreferredReadMode = PDAPreferredReadMode.DdkTransposeChangedData;
			// Passes the PDA channel to the base class as its acquisition device.
			AcquisitionDevice = m_3DChannel;
		}

		/// <summary>
		/// Update the channel property values.
		/// </summary>
		/// <param name="propertyUpdate">new channel property values</param>
		public override void UpdateChannelProperties(ChannelProperties propertyUpdate)
		{
			// The base class is updated even when propertyUpdate is null; only the 3D-specific
			// properties below are skipped.
			base.UpdateChannelProperties(propertyUpdate);
			if (propertyUpdate == null)
			{
				return;
			}
			if (m_3DChannel != null && m_3DChannel.MinimumWavelengthProperty != null)
			{
				// WaveLength1 becomes the minimum and WaveLength2 the maximum. Together with
				// Resolution, they set the spectrum layout the next time a header is read.
				m_3DChannel.MinimumWavelengthProperty.Update(propertyUpdate.WaveLength1);
			}
			if (m_3DChannel != null && m_3DChannel.MaximumWavelengthProperty != null)
			{
				m_3DChannel.MaximumWavelengthProperty.Update(propertyUpdate.WaveLength2);
			}
			if (m_3DChannel != null && m_3DChannel.BunchWidthProperty != null)
			{
				m_3DChannel.BunchWidthProperty.Update(propertyUpdate.Resolution);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			//Remove event handlers to prevent memory leaks.
			if (m_3DChannel != null)
			{
				m_3DChannel.OnDataFinished -= OnDataFinished;
			    m_3DChannel.AcquisitionOnCommand.OnCommand -= OnAcquisitionOn;
			    m_3DChannel.AcquisitionOffCommand.OnCommand -= OnAcquisitionOff;
			}
		}

		/// <summary>
		/// adjust the channel headder data in demo mode
		/// so a ppropriate header informations are displayed in the UI
		/// either from xml or if xml values soecified a zero, from user defined values in the view
		/// </summary>
		/// <param name="header">header data from the Xml</param>
		protected override void CreateDemoChannelHeader(ref DemoModeChannelHeader header)
		{
			base.CreateDemoChannelHeader(ref header);
			// Only while recording is the header overwritten with the live property values, and
			// marked as 3D, so the recorded header matches the channel settings.
			if (GetDriver != null && GetDriver.OperationMode == OperationMode.Recording)
			{
				if (m_3DChannel.MinimumWavelengthProperty != null && m_3DChannel.MinimumWavelengthProperty.Value != null)
				{
					header.StartWl = (double) m_3DChannel.MinimumWavelengthProperty.Value;
				}
				if (m_3DChannel.MaximumWavelengthProperty != null && m_3DChannel.MaximumWavelengthProperty.Value != null)
				{
					header.EndWl = (double) m_3DChannel.MaximumWavelengthProperty.Value;
				}
				if (m_3DChannel.BunchWidthProperty != null && m_3DChannel.BunchWidthProperty.Value != null)
				{
					header.Resolution = (double) m_3DChannel.BunchWidthProperty.Value;
				}
				header.Is3DChannel = true;
			}
		}
		#endregion IAcquityChannel Members

		public override void ActivateAndUpdateChannelId(ChannelInfo info)
		{
			base.ActivateAndUpdateChannelId(info);
			if (info == null)
			{
				return;
			}
			// The sampling rate sets the time step factor once the channel id is known.
			UpdateTimeStepFactorAndStepProperties(info.SamplingRate);
		}

	    public override void UpdateChannelPropertiesByDemoHeaderData(DemoModeChannelHeader header)
	    {
	        base.UpdateChannelPropertiesByDemoHeaderData(header);
	        // In demo mode the header's wavelengths and resolution become the channel properties,
	        // and the divisor is forced to 10.
	        if (GetDriver != null && GetDriver.IsDemoModeActive())
	        {
	            if (m_3DChannel.MinimumWavelengthProperty != null)
	            {
	                m_3DChannel.MinimumWavelengthProperty.Update(header.StartWl);
	            }
				if (m_3DChannel.MaximumWavelengthProperty != null)
	            {
	                m_3DChannel.MaximumWavelengthProperty.Update(header.EndWl);
	            }
	            if (m_3DChannel.BunchWidthProperty != null)
	            {
	                m_3DChannel.BunchWidthProperty.Update(header.Resolution);
	            }
	            m_3DChannel.TimeStepDivisorProperty.Update(10);
	        }
	        // Reset in every mode, so the demo time-offset correction starts fresh.
	        m_LastTimeStamp = 0;
	    }

	    protected override bool ReadPackageHeader(byte[] byteBuffer)
		{
			if (byteBuffer == null)
			{
				return false;
			}

			// Get header info
			Header3D headerData = RawDataHelper.Convert3DHeaderData(byteBuffer);
			if (headerData == null)
			{
				return false;
			}
			// Only a complete UV spectrum header is accepted. Anything else is written to the
			// audit trail, and the package is rejected by returning false.
			if (!headerData.IsHeaderComplete || headerData.Type != RawDataHelper.HeaderType.UVSpec)
			{
                m_3DChannel.AuditMessage(AuditLevel.AuditTrail, Resources.ERR_WrongDataFormat);
				return false;
			}

			if (GetDriver != null)
			{
			    GetDriver.DumpWithTime("Header data for {0}:\n {1}", InternalAcquityChannelName, headerData.ToString());
			}

			// The time unit is resolved before the layout. SetupInfosFor3DFieldComputation also
			// rebuilds the spline, so every header refreshes it.
			DetermineTimeConversionFactor(headerData.XUnit);

			SetupInfosFor3DFieldComputation(headerData);
			return true;
		}

		/// <summary>
		/// Computes the data fields required for 3D and sends the data to DDK
		/// </summary>
		protected override void ComputePackageAndSendPointsToDdk()
		{
			try
			{
				// A zero or negative buffer length means setup has not produced a valid layout yet,
				// so data stays queued.
				if (m_MinBufferLength <= 0)
				{
					//wait for new data
					return;
				}
				int bufferLen;
				byte[] byteBuffer;
				// bufferLen is divided below by floats per frame, so it is used as a count of
				// floats.
				RawDataBuffer.GetBytesInFloatChuncksFromBuffer(-1,out bufferLen, out byteBuffer);
				// A null buffer means no new data yet, so this pass ends after logging.
				if (byteBuffer == null && GetDriver != null)
				{
				    GetDriver.DumpWithTime("Acquity 3D log -> data has been added to queue. No update.");
				    return;
				}
				int nrFrames = 0;
				// Integer division drops a partial frame. For example, 70 floats with 33 per frame
				// gives 2 frames, and only 66 floats are processed here.
				if (m_NumberOfDataPointsPerSpectrum > 0)
				{
					//divide to get number of frames for framework
					nrFrames = bufferLen/m_NumberOfDataPointsPerSpectrum;
				}
                if (GetDriver != null)
                {
                    GetDriver.DumpWithTime("Acquity 3D log -> number of new frames for framework: {0}", nrFrames);
                }

				Single fTimeVal = 0f;
				// Index j - 1 stores the absorbances, so for N floats per frame only slots 0 to
				// N-2 are filled and the last slot stays zero.
				double[] byteToFloatBuf = new double[m_NumberOfDataPointsPerSpectrum];
				//number of bytes to One frame
				int arrayByteInd = 0;
				int[] lastSpectrumInt = null;
				
				for (int i = 0; i < nrFrames; i++)
				{
					// Convert bytes to float, create new entity, and add to conversion stack
					for (int j = 0; j < m_NumberOfDataPointsPerSpectrum; j++)
					{
                        if (j == 0)
                        {
                            // The first float of each frame is the retention time in minutes; it
                            // is later converted to ms with SMinToMilliSec.
                            fTimeVal = DataConversion.BytesToFloat32(byteBuffer, arrayByteInd);
                            // In demo mode, a time near zero after an earlier timestamp means the
                            // replayed data restarted. The last timestamp becomes the driver
                            // offset, so sent times keep rising.
                            if (GetDriver != null && GetDriver.IsDemoModeActive() && m_LastTimeStamp > 0 && fTimeVal < 5e-05)
                            {
                                // fix correlation offset between data points and A/D Vector (CHROM-14685)
                                GetDriver.SetRetentionTimeOffsetInMs(GetChannelNameForDemoMode, m_LastTimeStamp);
                            }
                        }
                        else
                        {
                            byteToFloatBuf[j - 1] = DataConversion.BytesToFloat32(byteBuffer, arrayByteInd);
                        }
					    arrayByteInd += Defines.SNumberOfBytesPerFloat;
                    }

					//do spline and conversion
					//start with no. of spectra to compute for X1 to Xn -> 1.2nm to 12.0nm will give 
					// (12.0nm-1.2nm)/1.2nm + 1.0 = 10
					double[] smoothedData = new double[m_NumberOfSpectra+1];
					int[] lastSpectrumDouble = new int[m_NumberOfSpectra+1];
					// Without a spline, frames are still walked through but nothing is sent and
					// the counter does not advance.
					if (m_SmoothingSpline != null)
					{
						// Compute spline of every WL
						m_SmoothingSpline.cubSplineSmooth(byteToFloatBuf,
                                                          (int)(m_3DChannel.MinimumWavelengthProperty.Value.Value*ConvertNmToPointZeroOneNmUnit),
                                                          (int)(m_3DChannel.BunchWidthProperty.Value.Value * 100), m_NumberOfSpectra,
                                                          smoothedData);
						// Multiplying by OneAU turns the smoothed absorbance into the integer
						// scale that UpdateData takes.
						for (int k = 0; k <= m_NumberOfSpectra; k++)
						{
							lastSpectrumDouble[k] = DataConversion.ConvertDoubleToInt(
								smoothedData[k]*m_3DChannel.OneAU);
						}
						lastSpectrumInt = new int[lastSpectrumDouble.Length];
						// This points lastSpectrumInt at the same array, so the array allocated
						// just above is dropped.
						lastSpectrumInt = lastSpectrumDouble;
						try
						{
	                        // Demo mode stamps each spectrum with frame time plus the driver
	                        // offset and remembers it for the restart check. Otherwise the stamp
	                        // is the running count of spectra sent.
	                        if (GetDriver != null && GetDriver.OperationMode == OperationMode.Demo)
	                        {
	                            // time offset will be added in demo mode by driver 
	                            int additionalOffsetInMiliSec = GetDriver.GetRetentionTimeOffsetInMs(GetChannelNameForDemoMode);
	                            m_3DChannel.UpdateData(false, (int) (fTimeVal * Defines.SMinToMilliSec) + additionalOffsetInMiliSec,
	                                                   lastSpectrumInt);
	                            m_LastTimeStamp = (int) (fTimeVal*Defines.SMinToMilliSec) + additionalOffsetInMiliSec;
	                        }
	                        else
	                        {
	                            m_3DChannel.UpdateData(false, DataPointsSendToDdk, lastSpectrumInt);
	                        }
						    // The count rises by one per frame in both modes; outside demo mode it
						    // is the timestamp of the next spectrum.
						    UpdateDataPointsSendToDdk(1);
	                        if (GetDriver != null)
	                        {
	                            GetDriver.DumpWithTime("Acquity 3D log -> update data called with time stamp: {0} min",
	                                                     fTimeVal);
	                        }
						}
						catch (InvalidOperationException)
						{
							// If UpdateData throws InvalidOperationException, the rest of this
							// batch is dropped without an audit message.
							return;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any other failure is logged in detail at connection level, and a data-corrupt
				// notice goes to the audit trail.
				m_3DChannel.AuditMessage(AuditLevel.Connection, ex.Message + Environment.NewLine + ex.StackTrace);
                Trace.WriteLine("Acquity 3D log -> Exception in ReadAndSendAcquisitionData. Msg: " + ex.Message);
				m_3DChannel.AuditMessage(AuditLevel.AuditTrail, Resources.ERR_DataCorrupt);
			}
		}

        private void UpdateTimeStepFactorAndStepProperties(double samplingRate)
		{
			if (samplingRate > 0)
            {
                // The result is truncated to an int and grows as the sampling rate falls. A rate
                // of zero or less leaves the factor and divisor unchanged.
                int factor = (int) (Defines.SCmDataRate100Hz/samplingRate*Defines.STimeStepDivisor);
				m_3DChannel.TimeStepFactorProperty.Update(factor);
                m_3DChannel.TimeStepFactorProperty.LogValue();
                m_3DChannel.TimeStepDivisorProperty.Update(Defines.STimeStepDivisor);
			}

		    if (GetDriver != null && GetDriver.IsDemoModeActive())
		    {
                // Demo mode always ends with divisor 10, whatever the sampling rate set.
                m_3DChannel.TimeStepDivisorProperty.Update(10);
			}
        }

		private void SetupInfosFor3DFieldComputation(Header3D headerData)
		{
			// Cleared first, so an early failure cannot leave the previous header's point count in
			// place.
			m_NumberOfDataPointsPerSpectrum = 0;
			try
			{
				//number of points per spectra -> total WL (max-min/resolution)
				m_NumberOfDataPointsPerSpectrum = headerData.NumberOfZSamples+1;
				// Compute the Number of wavelength starting from min WL want to compute
				m_NumberOfSpectra = (int)Math.Ceiling((m_3DChannel.MaximumWavelengthProperty.Value.Value -
                                                       m_3DChannel.MinimumWavelengthProperty.Value.Value) / m_3DChannel.BunchWidthProperty.Value.Value);
				//number of bytes to one frame, e.g 128 byte = 32Wl->190-250nm
				m_MinBufferLength = m_NumberOfDataPointsPerSpectrum * Defines.SNumberOfBytesPerFloat;
				// Can be negative if min/max is not set correctly
				if (m_NumberOfSpectra<0)
				{
					// Jumps to the handler below, which zeroes the layout, so data processing
					// stops until a valid header arrives.
					throw new Exception("Negative value for number of spectra.");
				}
                if (GetDriver != null)
                {
                    GetDriver.DumpWithTime("Acquity 3D log -> NumberOfSpectra {0}, MinBufferLength: {1}",
                                             m_NumberOfSpectra, m_MinBufferLength);
                }
            }
			catch (Exception ex)
			{
				// A zero buffer length makes ComputePackageAndSendPointsToDdk return at once, so
				// the failure is seen as waiting for data.
				m_MinBufferLength = 0;
				m_NumberOfSpectra = 0;
				m_3DChannel.AuditMessage(AuditLevel.Connection, ex.Message + Environment.NewLine + ex.StackTrace);
				m_3DChannel.AuditMessage(AuditLevel.Connection,
					string.Format("MaxWl: {0}, MinWl: {1}, Resolution: {2}",
					m_3DChannel.MaximumWavelengthProperty.Value.Value,
					m_3DChannel.MinimumWavelengthProperty.Value.Value,
                    m_3DChannel.BunchWidthProperty.Value.Value));
				m_3DChannel.AuditMessage(AuditLevel.AuditTrail,
					string.Format(CultureInfo.CurrentCulture, Resources.ERR_3DDetectorSetupInfos, ex.Message));
				return;
			}

			// A spline failure is only audited. The layout stays valid, but the frames are sent
			// only if a spline exists.
			try
			{
				// Create spline object
				m_SmoothingSpline = new CmHelpers.SmoothingSpline(m_NumberOfDataPointsPerSpectrum);
				// Initialize the Lamba lut and weighting lut of the spline computation
				SetLambdaLut(headerData);
			}
			catch (Exception ex)
			{
				m_3DChannel.AuditMessage(AuditLevel.Connection, ex.Message + Environment.NewLine + ex.StackTrace);
				m_3DChannel.AuditMessage(AuditLevel.AuditTrail,
				                         Resources.ERR_SmoothingSpline + Environment.NewLine + ex.Message);
			}
		}

		/// <summary>
		/// Only the first mapping whose Talrelor time units contain the header unit is used; if none
		/// match, the factor keeps its previous value.
		/// </summary>
		private void DetermineTimeConversionFactor(string headerXUnit)
		{

			if (GetDriver.SupportedTimeUnits != null && GetDriver.SupportedTimeUnits.TimeUnitMappings != null)
			{
				List<TimeUnitMapping> mappings = GetDriver.SupportedTimeUnits.TimeUnitMappings;

				foreach (TimeUnitMapping mapping in mappings)
				{
					// Each mapping lists several Talrelor unit names separated by semicolons; empty
					// entries are skipped.
					List<string> timeUnit = new List<string>(mapping.TalrelorTimeUnits.Split(XmlHelper.SemicolonSep,
					                                                                       StringSplitOptions.
					                                                                       	RemoveEmptyEntries));
					// Names are compared exactly, including case, against each semicolon-separated
					// name in a mapping.
					if (timeUnit.Exists(delegate(string elem) { return string.Compare(elem, headerXUnit, StringComparison.InvariantCulture) == 0; }))
					{
						Unit timeUnitFromType = PhysicalUnits.FindForNonLocalizedName(mapping.CmUnit);
						// The factor is the number of minutes in one unit of the mapped unit.
						m_TimeConversionFactor = PhysicalUnits.Convert(timeUnitFromType, Unit.Minutes, 1d);
						break;
					}
				}
			}
			else
			{
				//default is minutes
				m_TimeConversionFactor = Defines.SMinToMilliSec;
			}
		}

		protected override void OnAcquisitionOn(CommandEventArgs e)
		{
            base.OnAcquisitionOn(e);
            // The wavelength and bunch width values are logged only for channels configured as
            // PDA.
            if (m_Config != null && m_Config.Type == AcquityChannelType.PDA)
			{
				if (m_3DChannel != null && m_3DChannel.MinimumWavelengthProperty != null)
				{
					m_3DChannel.MinimumWavelengthProperty.LogValue();
				}
				if (m_3DChannel != null && m_3DChannel.MaximumWavelengthProperty != null)
				{
					m_3DChannel.MaximumWavelengthProperty.LogValue();
				}
				if (m_3DChannel != null && m_3DChannel.BunchWidthProperty != null)
				{
					m_3DChannel.BunchWidthProperty.LogValue();
				}
			}
            // Cleared so the demo offset correction cannot fire on the first frame of a new
            // acquisition.
            m_LastTimeStamp = 0;
		}

		private void SetLambdaLut(Header3D headerData)
		{
			if (headerData == null || !headerData.IsHeaderComplete || headerData.ZValues == null)
			{
				return;
			}
			// The tables have one more entry than there are points per frame; the loop fills only
			// as many entries as the header lists Z values.
			uint[] lambda = new uint[m_NumberOfDataPointsPerSpectrum + 1];
			double[] weights = new double[m_NumberOfDataPointsPerSpectrum + 1];

			if (GetDriver != null)
			{
			    GetDriver.DumpWithTime("Acquity 3D Channel log -> Lamba Lut: ");
			}
			// Save the Wavelengths
		    for (int i = 0; i < headerData.ZValues.Length; i++)
		    {
		        // Every listed wavelength gets the same weight of 5e-05.
		        weights[i] = 5e-05; //set equal weight to all points
		        // Z values in nm become integer 0.01 nm units, truncated; for example 190.5
		        // becomes 19050, the same scale as the start wavelength sent to the spline.
		        lambda[i] = (uint) (headerData.ZValues[i]*100f);
		    }

		    //poitns with valid values don not need to be smoothted
		    //takeover number of points from header data as is and 
		    //do not check for CHROM-19156
		    if (m_SmoothingSpline != null)
		    {
		        // The tables are installed only on a spline object that exists.
		        m_SmoothingSpline.setLambdaLUT(lambda);
		        m_SmoothingSpline.setWeightsLUT(weights);
            }
		}
	}
}
