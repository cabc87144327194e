/*
 * Copies an axis's minimum, maximum, unit and quantity, field for field, into a new transfer
 * object, so axis data can leave the raw data layer without carrying the axis object itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	class AxisDataMapper
    {
		public AxisDataMapper()
		{
		}

		/// <exception cref="T:System.ArgumentNullException"><paramref name="axis" /> is null (<see langword="Nothing" /> in Visual Basic).</exception>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public Common.AxisTransferData ObjectToTransfer(RawData.IAxis axis)
		{
			if (axis == null)
				throw new ArgumentNullException("axis");

			var data = new Common.AxisTransferData
			{
				Min = axis.Min,
				Max = axis.Max,
				Unit = axis.Unit,
				Quantity = axis.Quantity
			};

            return data;
		}
	}
}
