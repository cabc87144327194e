using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Expected retention time. Tests and quantification use this definition.
	/// </summary>
	public interface IRetention : IValue, INotifyPropertyChanged, IComparable, IEditableObject
	{
		/// <summary>
		/// Expected retention time interpretation. Absolute, or relative to injection or component peak.
		/// </summary>
		RetentionInterpretation Interpretation { get; set; }
		/// <summary>
		/// Boolean indicating if the retention time references another peak.
		/// </summary>
		bool IsReferenceComponent { get; set; }

		/// <summary>
		/// Span relative to injection time when interpretation is relative.
		/// </summary>
		NumericValue Time { get; }

		/// <summary>
		/// Returns the peak component to which this retention refers to. Null if it refers
		/// to none.
		/// </summary>
		IComponent ReferenceComponent { get; set; }

		/// <summary>
		/// Returns a list of components which the reference component can refer to.
		/// </summary>
		IList<IComponent> GetAvailableReferenceComponents();

		/// <summary>
		/// Returns the span of the retention if interpretation is absolute.
		/// Null if interpretation is relative.
		/// </summary>
		double? AbsoluteRetentionTime { get; }
		/// <summary>
		/// Returns span expected by the retention assignment.
		/// </summary>
		/// <param name="absTime">absolute retention time of the reference peak in minutes, if the retention takes
		/// reference to one.</param>
		double? GetRelativeRetentionTime(double absTime);

		/// <summary>
		/// Returns the parent component to which this retention belongs to
		/// </summary>
		[Browsable(false)]
		IComponent Parent { get; }
	}
}
