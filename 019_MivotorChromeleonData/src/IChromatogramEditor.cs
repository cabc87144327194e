/*
 * Declares the edits an editor can make to a chromatogram's peaks, baselines and manual component
 * assignments, and a Commit step. IChromatogram.CreateEditor hands out this editor, and because
 * the editor is IDisposable it should be disposed once editing ends.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	public interface IChromatogramEditor : System.IDisposable
	{
		void SplitPeak(IPeak peak, double time);

		void MovePeak(IPeak peak, double startTime, double endTime);

		void SetManipulatedFlag(IPeak peak, bool isManipulated);

		/// <summary>
		/// Turns the peak into a rider of the given baseline type, using a start point and an end
		/// point with a slope at each.
		/// </summary>
		void SetRider(IPeak peak, RiderBaselineType type, double startSlope, DataPoint startPoint, DataPoint endPoint, double endSlope);

		void DeletePeak(IPeak peak);

		IPeak CreatePeak(double startTime, double endTime);

		void DeleteAllPeaks();

		IBaseline CreateBaseline(double startTime, double endTime);

		void DeleteBaseline(IBaseline baseline);

		void SetPoints(IBaseline baseline, IEnumerable<DataPoint> points);

		IPeak ShapeShoulder(double time);

		void ChangeToRider(IPeak peak, RiderSkimming skimming);

		void ChangeToMainPeak(IPeak peak);

		void ClearManipulations();

		void ManuallyAssign(IPeak peak, IComponent component);

		void ManuallyAssign(IPeak peak, string arbitraryName);

		void RemoveAllManualAssignments();

		void Remove(IManualComponentAssignment assignment);

		void Commit();
	}
}
