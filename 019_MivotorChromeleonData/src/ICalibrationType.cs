using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Calibration curve definition; IEditableObject lets a caller cancel edits in progress.
	/// </summary>
	public interface ICalibrationType : Mivotor.Chromeleon.Common.DataTypes.IValue, System.ComponentModel.INotifyPropertyChanged, System.IComparable, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Compute mode, fit type and base function together decide which of the members below
		/// apply.
		/// </summary>
		CalibrationComputeMode Mode { get; set; }
		CurveFitType CurveFitType { get; set; }
		CalibrationBaseFunction BaseFunction { get; set; }

		/// <summary>
		/// The polynom order can range from 0 to 3.
		/// The meaning of the polynom order depends on the base function and must be interpreted accordingly.
		/// For Absolute base function, the polynom order defines the maximum exponent used in the calibration curve.
		/// For Relative base function, the polynom order defines the maximum polynom order used in the calibration curve.
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.NumericValue PolynomOrder { get; }

		/// <summary>
		/// Weighting applied to calibration points in the fit.
		/// </summary>
		CalibrationWeight Weight { get; set; }
		/// <summary>
		/// How the curve is handled at the origin, per CalibrationZeroType.
		/// </summary>
		CalibrationZeroType ZeroType { get; set; }
		bool AverageAllResponseValues { get; set; }
		/// <summary>
		/// Coefficients c0 to c3 set by hand; c3 lines up with the highest polynom order, 3.
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.NumericValue ManualC0 { get; }
		Mivotor.Chromeleon.Common.DataTypes.NumericValue ManualC1 { get; }
		Mivotor.Chromeleon.Common.DataTypes.NumericValue ManualC2 { get; }
		Mivotor.Chromeleon.Common.DataTypes.NumericValue ManualC3 { get; }
		/// <summary>
		/// Component the calibration refers to; hidden from property grids.
		/// </summary>
		[Browsable(false)]
		IComponent CalibrationComponent { get; set; }
		[Browsable(false)]
		IPeakIdentification Parent { get; }

		/// <summary>
		/// Components that may be chosen as CalibrationComponent.
		/// </summary>
		IList<IComponent> GetAvailableCalibrationComponents();

	}
}
