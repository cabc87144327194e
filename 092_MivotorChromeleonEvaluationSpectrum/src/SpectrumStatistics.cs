using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>The relative maxima of a spectrum (points higher than both neighbours) and its lowest and highest point.</summary>
    public class SpectrumStatistics
    {
        public SpectrumStatistics(IDataPointList spectrum)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }
            var maxima = new DataPointList();
            for (int i = 1; i < spectrum.Count - 1; i++)
            {
                DataPoint point = spectrum[i];
                // A plateau counts once, at its first point.
                if (point.Y > spectrum[i - 1].Y && point.Y >= spectrum[i + 1].Y)
                {
                    maxima.Add(point);
                }
            }
            RelativeMaxima = maxima;
            for (int i = 0; i < spectrum.Count; i++)
            {
                DataPoint point = spectrum[i];
                // The first of equal extremes counts.
                if (i == 0 || point.Y < SignalMinimum.Y)
                {
                    SignalMinimum = point;
                }
                if (i == 0 || point.Y > SignalMaximum.Y)
                {
                    SignalMaximum = point;
                }
            }
        }

        /// <summary>The relative maxima in the order of their X (wavelength).</summary>
        public IDataPointList RelativeMaxima { get; private set; }

        /// <summary>The point of the lowest signal (the default point for an empty spectrum).</summary>
        public DataPoint SignalMinimum { get; private set; }

        /// <summary>The point of the highest signal (the default point for an empty spectrum).</summary>
        public DataPoint SignalMaximum { get; private set; }

        /// <summary>The highest relative maximum; null for a spectrum without one.</summary>
        public DataPoint? GreatestRelativeMaximum
        {
            get
            {
                if (RelativeMaxima.Count == 0)
                {
                    return null;
                }
                return RelativeMaxima.Aggregate((best, point) => point.Y > best.Y ? point : best);
            }
        }
    }
}
