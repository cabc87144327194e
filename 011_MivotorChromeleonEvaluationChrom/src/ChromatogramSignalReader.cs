/*
 * Presents a raw injection signal as a chromatogram signal without copying its points. Each point
 * is read from the wrapped reader when it is asked for. The point is moved left by the delay time,
 * and the blank run signal, linearly interpolated at the point's raw time, is subtracted from it.
 * The constructor fixes the blank run range, the signal statistics and the shifted time axis once.
 * When neither a delay nor a blank run is present, ToFastAccess hands out the raw reader directly.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	/// <summary>
	/// Wrapper class to apply a delay time and blank run signal without copying large amounts 
	/// of data points.
	/// </summary>
	internal class ChromatogramSignalReader : SignalReaderBase
	{
		//==============================================================================
		// Private fields

		private readonly double m_DelayTime;

		private readonly ISignalReader m_RawSignalReader; // injection signal
		private readonly ISignal m_BlankRunSignal;
		/// <summary>
		/// Built only when a blank run signal is given; the indexer checks it for null to decide
		/// whether to subtract anything.
		/// </summary>
		private readonly LinearInterpolation m_BlankRunInterpolation;
		private readonly double m_BlankRunMinTime;
		private readonly double m_BlankRunMaxTime;
		private readonly DateTimeOffset? m_BlankRunInjectionTime;

		/// <summary>
		/// True only when the delay is epsilon-zero and there is no blank run, because only then
		/// are the raw points identical to this reader's points.
		/// </summary>
		private readonly bool m_AllowFastAccess;

		//==============================================================================
		// Read-only properties

		/// <summary>
		/// Gets the delay time of the x-axis.
		/// </summary>
		public double DelayTime
		{
			get { return m_DelayTime; }
		}

		/// <summary>
		/// Gets the <see cref="ISignalReader"/> of the raw data.
		/// </summary>
		public ISignalReader RawSignalReader
		{
			get { return m_RawSignalReader; }
		}

		/// <summary>
		/// Gets the blank run signal value.
		/// </summary>
		public ISignal BlankRunSignal
		{
			get { return m_BlankRunSignal; }
		}

		/// <summary>
		/// Gets the blank run injection time.
		/// </summary>
		public DateTimeOffset? BlankRunInjectionTime
		{
			get { return m_BlankRunInjectionTime; }
		}

		//==============================================================================

		public ChromatogramSignalReader( ISignalReader rawSignalReader, ISignal blankRunSignal, double delayTime )
			: base( new SignalMetadata( rawSignalReader ) )
		{
			m_RawSignalReader = rawSignalReader;
			m_BlankRunSignal = blankRunSignal;

			if ( m_BlankRunSignal != null )
			{
				ISignalReader blankRunSignalReader = m_BlankRunSignal.SignalReader;
				m_BlankRunInterpolation = new LinearInterpolation( blankRunSignalReader );
				IAxis axis = blankRunSignalReader.TimeAxis;
				m_BlankRunMinTime = axis.Min;
				m_BlankRunMaxTime = axis.Max;

				var signal = m_BlankRunSignal.Parent as IInjection;
				if ( signal != null )
				{
					m_BlankRunInjectionTime = signal.InjectTime.Value;
				}

				// Runs after the interpolation and the blank run range are set, because computing
				// the statistics reads points back through this reader's indexer.
				WritableMetadata.SetSignalStatistic( DataPointList.ComputeStatisticalValuesAndCheckPoints( this ) );
			}

			// A delay within epsilon of zero is treated as no delay, so m_DelayTime stays 0 and
			// the axis keeps the raw range.
			if ( !Accuracy.IsEpsilonZero( delayTime ) )
			{
				m_DelayTime = delayTime;
				// Subtract time offset
				IAxis oldAxis = RawSignalReader.TimeAxis;
				Axis newAxis = WritableMetadata.TimeAxis;

				// Example: a raw axis of 0 to 10 with a delay of 0.5 becomes -0.5 to 9.5.
				newAxis.Min = oldAxis.Min - m_DelayTime;
				newAxis.Max = oldAxis.Max - m_DelayTime;
			}
			else
			{
				m_AllowFastAccess = m_BlankRunSignal == null;
			}
		}

		public ChromatogramSignalReader WithDelayTime( double delayTime )
		{
			// Starts again from the raw reader, so the new delay replaces the old one instead of
			// adding to it.
			return new ChromatogramSignalReader( RawSignalReader, BlankRunSignal, delayTime );
		}

		//==============================================================================

		#region Overrides of DataPointListBase

		public override int Count
		{
			get { return m_RawSignalReader.Count; }
		}

		public override int IndexAtOrBefore( double time )
		{
			// Maps a shifted time back to raw time. Example: with a delay of 0.5, time 2.0 looks
			// up the raw index at or before 2.5.
			return m_RawSignalReader.IndexAtOrBefore( time + m_DelayTime );
		}

		public override DataPoint this[int index]
		{
			get
			{
				DataPoint point = m_RawSignalReader[index];
				double x = point.X - m_DelayTime;
				double y = point.Y;

				if ( m_BlankRunInterpolation != null )
				{
					// The blank run is sampled at the raw time point.X, not at the shifted x.
					// Example: raw point (3.0, 120), delay 0.5 and a blank value of 20 at 3.0 give
					// (2.5, 100).
					y -= BlankRunSignalValue( point.X );
				}

				return new DataPoint( x, y );
			}
		}

		#endregion

		private double BlankRunSignalValue( double time )
		{
			// Outside the blank run's time axis nothing is subtracted, so the raw value passes
			// through unchanged.
			if ( time < m_BlankRunMinTime || time > m_BlankRunMaxTime )
			{
				return 0;
			}

			return m_BlankRunInterpolation.SignalValue( time );
		}

		//==============================================================================

		public ISignalReader ToFastAccess()
		{
			if ( !m_AllowFastAccess ) return this;

			return RawSignalReader;
		}

		//==============================================================================

		public static ChromatogramSignalReader ToChromatogramSignalReader( ISignalReader signalReader )
		{
			// An existing reader is returned as is. Any other reader is wrapped with no blank run
			// and a zero delay, which leaves fast access allowed.
			var chromatogramSignalReader = signalReader as ChromatogramSignalReader;
			if ( chromatogramSignalReader == null )
			{
				chromatogramSignalReader = new ChromatogramSignalReader( signalReader, null, 0 );
			}

			return chromatogramSignalReader;
		}
	}
}
