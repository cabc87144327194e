using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Test condition definition.
	/// </summary>
	public interface ITestCondition : INotifyPropertyChanged, ICloneable, ISupportUpdate<ITestCondition>
	{
		/// <summary>
		/// Gets the aggregate definition.
		/// </summary>
		IAggregation Aggregation { get; }

		/// <summary>
		/// Gets the formula specifying the test value.
		/// </summary>
		IFormulaString TestValueFormula { get; }

		/// <summary>
		/// The comparison operator.
		/// </summary>
		TestConditionComparisonOperator Operator { get; set; }

		/// <summary>
		/// Number of decimal places for rounding before comparison.
		/// </summary>
		INumericValue NumberOfDecimalPlaces { get; }

		/// <summary>
		/// The formula of the first comparison value.
		/// </summary>
		IFormulaString CompareValueFormula1 { get; }

		/// <summary>
		/// The formula of the second comparison value.
		/// </summary>
		IFormulaString CompareValueFormula2 { get; }
	}
}
