using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Expected window size for identification
	/// </summary>
	public interface IWindow : IValue, INotifyPropertyChanged, IComparable, IEditableObject
	{
		/// <summary>
		/// Means the upper half of list of the windows
		/// </summary>
		bool CheckBestHitsOnly { get; set; }
		/// <summary>
		/// Determine whether the mass ratio is more important than peak retention time 
		/// </summary>
		bool CheckMassRatio { get; set; }

		/// <summary>
		/// Width of the identification window; how it is read depends on Interpretation.
		/// </summary>
		NumericValue Width { get; }

		/// <summary>
		/// Rule for choosing the component when several peaks fall in the window.
		/// </summary>
		ComponentMatch ComponentMatch { get; set; }

		/// <summary>
		/// Chooses how Width is applied.
		/// </summary>
		WindowInterpretation Interpretation { get; set; }

		///<summary>
		///Gets the parent component to which this window belongs to
		///</summary>
		[Browsable(false)]
		IComponent Parent { get; }
	}
}
