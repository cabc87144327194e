using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Common.Plotting;
using Mivotor.Common.Plotting.Geometry;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
	public class GradientDescription
	{
		private string m_Device;
		private string m_Name;
		private string m_Equate;
		private string m_Unit;
		private int m_DecimalPlaces;
		private List<GradientSegment> m_GradientSegments = new List<GradientSegment>();
		private Range m_Range = Range.Empty;

		public string Device
		{
			get { return m_Device; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Equate
		{
			get { return m_Equate; }
			set { m_Equate = value; }
		}

		public string Unit
		{
			get { return m_Unit; }
		}

		public int DecimalPlaces
		{
			get { return m_DecimalPlaces; }
			set { m_DecimalPlaces = value; }
		}

		public Range Range
		{
			get { return m_Range; }
		}

		/// <summary>
		/// Determines if the gradient is isocratic - all of the segments have the same value
		/// </summary>
		public bool IsIsocratic
		{
			get
			{
				var isIsocratic = true;
				foreach (var segment in m_GradientSegments)
				{
					// The 1e-12 tolerance stops rounding noise from counting as a slope. A
					// gradient with no segments counts as isocratic.
					if (Math.Abs(segment.StartValue - segment.EndValue) > 1e-12)
					{
						isIsocratic = false;
						break;
					}
				}
				return isIsocratic;
			}
		}

		public IList<GradientSegment> GradientSegments
		{
			get { return m_GradientSegments; }
		}

		public GradientDescription(string device, string name, string unit)
		{
			m_Device = device;
			m_Name = name;
			m_Unit = unit;
		}

		/// <summary>
		/// Generates the gradient point list in current m_Unit on interpolating the gradient with a step of 0.001.
		/// </summary>
		/// <returns></returns>
		public IPointList InterpolatedPointList()
		{
			return InterpolatedPointList(0.001);
		}

		/// <summary>
		/// Generates the gradient point list in current m_Unit on interpolating the gradient with a step of step.
		/// </summary>
		/// <param name="step"></param>
		/// <returns></returns>
		public IPointList InterpolatedPointList(double step)
		{
			var pointList = new PointList();
			foreach (var segment in GradientSegments)
			{
				// Curve value 5 is drawn as a straight line from its two end points; other curves
				// are sampled with the interpolation.
				if (segment.Curve == 5d)
				{
					pointList.Add(new Point2D(segment.StartTime, segment.StartValue));
					pointList.Add(new Point2D(segment.EndTime, segment.EndValue));
				}
				else
				{
					var interpolation = new MivotorCurveInterpolation();
					try
					{
						// Adding the step repeatedly lets floating-point error build up, so the
						// end time itself may not be sampled. A step of zero or less never ends
						// the loop.
						for (var time = segment.StartTime; time <= segment.EndTime; time += step)
						{
							var value = interpolation.Interpolate(segment.Curve, segment.StartTime, segment.EndTime, time, segment.StartValue, segment.EndValue).Value;
							pointList.Add(new Point2D(time, value));
						}
					}
					catch(ArgumentException)
					{
						// "robust operation" - we will just not add further points for this segment
					}
				}
			}
			return pointList;
		}

		public bool BelongsToGroup(GradientGroupDescription group)
		{
			// Ordinal, case-sensitive comparison; a null in both the gradient and the group counts
			// as equal.
			if (string.Equals(Device, group.Device) && string.Equals(Unit, group.Unit))
				return true;
			return false;
		}

		internal void AdjustGradientSegments()
		{
			GradientSegment lastSegment = null;
			// The loop walks backwards so each segment is compared with the segment that follows
			// it in time, which has already been adjusted.
			for (var i = m_GradientSegments.Count - 1; i >= 0; i--)
			{
				var segment = m_GradientSegments[i];
				if (lastSegment != null)
				{
					// When a segment overlaps the next one, it is cut to end where the next one
					// starts, e.g. a segment from 0 to 5 followed by one starting at 4 gets a
					// duration of 4.
					if (segment.EndTime > lastSegment.StartTime + 1e-12)
					{
						var correctDuration = lastSegment.StartTime - segment.StartTime;
						var correctEndValue = 0d;

						//if we have sharp value change, we need to take exact previous assigned value, not interpolated
						if(Accuracy.EpsilonEquals(segment.EndValue, lastSegment.StartValue) && Accuracy.EpsilonEquals(segment.EndTime, lastSegment.StartTime, 0.002))
						{
							correctEndValue = lastSegment.StartValue;
						}
						else
						{
							correctEndValue = segment.InterpolatedValue(lastSegment.StartTime);
						}
						segment.Duration = correctDuration;
						segment.EndValue = correctEndValue;
					}
					// correct alteration of (old time, new value)
					else if (segment.EndTime < lastSegment.StartTime - 1e-12 && Accuracy.EpsilonEquals(segment.StartValue, segment.EndValue))
					{
						var correctDuration = lastSegment.StartTime - segment.StartTime;
						var correctEndValue = segment.StartValue;
						segment.Duration = correctDuration;
						segment.EndValue = correctEndValue;
					}
				}
				lastSegment = segment;
			}
		}

		internal void CalculateGradientRange()
		{
			// The range is rebuilt from scratch, so it reflects any segment changes made since the
			// last call. With no segments it stays empty.
			m_Range = Range.Empty;
			foreach (var segment in m_GradientSegments)
			{
				if (m_Range.IsEmpty)
				{
					m_Range = new Range(segment.StartValue, segment.EndValue);
				}
				else
				{
					m_Range.ExpandToInclude(segment.StartValue);
					m_Range.ExpandToInclude(segment.EndValue);
				}
			}
		}
	}

	/// <summary>
	/// Stores the information on last valid Equate entry for (Device,Name) gradient pair.
	/// </summary>
	class EquateDescription
	{
		private readonly string m_Device;
		private readonly string m_Name;
		private string m_Equate;

		public string Device
		{
			get { return m_Device; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Equate
		{
			get { return m_Equate; }
			private set { m_Equate = value; }
		}

		public EquateDescription(string device, string name, string equate)
		{
			m_Device = device;
			m_Name = name;
			m_Equate = equate;
		}

		public static void AddOrSetEquateDescription(string device, string name, string equate, List<EquateDescription> equateDescriptions)
		{
			// Device and name are compared ordinally; a second call for the same pair replaces the
			// equate instead of adding a duplicate.
			var descr = equateDescriptions.FirstOrDefault(descr1 => descr1.Device == device && descr1.Name == name);
			if (descr == null)
			{
				equateDescriptions.Add(new EquateDescription(device, name, equate));
			}
			else
			{
				descr.Equate = equate;
			}
		}

		public static EquateDescription GetEquateDescription(string device, string name, List<EquateDescription> equateDescriptions)
		{
			return equateDescriptions.FirstOrDefault(descr => descr.Device == device && descr.Name == name);
		}
	}

	class CurveAssignment
	{
		public double RetentionTime { get; private set; }

		public double Value { get; private set; }

		public CurveAssignment(double retentionTime, double curve)
		{
			RetentionTime = retentionTime;
			Value = curve;
		}

		public override string ToString()
		{
			return "CurveAssignment: RetentionTime=" + RetentionTime + ", Value=" + Value;
		}
	}

	class CurveDescription
	{
		private readonly string m_Device;

		public string Device
		{
			get { return m_Device; }
		}

		/// <summary>
		/// stores Retention Time - curve value pairs
		/// </summary>
		public IList<CurveAssignment> CurveAssignments
		{
			get { return m_CurveAssignments; }
		}

		private readonly List<CurveAssignment> m_CurveAssignments = new List<CurveAssignment>();

		public CurveDescription(string device)
		{
			m_Device = device;
		}
	}

	public class GradientGroupDescription
	{
		private string m_Device;
		private string m_Unit;
		private double m_RangeSum;
		private List<GradientDescription> m_Gradients = new List<GradientDescription>();

		/// <summary>
		/// Represents the device name in the reinjection gradient group. Devices can belong to different groups.
		/// </summary>
		public string Device
		{
			get { return m_Device; }
		}

		/// <summary>
		/// Represents the unit of the devices in the reinjection gradient group. All devices in the group have the same unit.
		/// </summary>
		public string Unit
		{
			get { return m_Unit; }
		}

		public double RangeSum
		{
			get 
			{
				return m_RangeSum; 
			}
		}

		public IEnumerable<GradientDescription> Gradients
		{
			get { return m_Gradients; }
		}

		public int Count
		{
			get { return m_Gradients.Count; }
		}

		public GradientGroupDescription(string device, string unit)
		{
			m_Device = device;
			m_Unit = unit;
		}

		public void Add(GradientDescription gradient)
		{
			// Gradients whose device or unit does not match are ignored, and the same instance is
			// not added twice, so RangeSum counts each gradient once.
			if (gradient.BelongsToGroup(this) && m_Gradients.IndexOf(gradient) < 0)
			{
				m_Gradients.Add(gradient);
				// The range is read at the time the gradient is added; recalculating it later does
				// not update RangeSum.
				m_RangeSum += gradient.Range.AbsoluteExtent;
			}
		}
	}
}
