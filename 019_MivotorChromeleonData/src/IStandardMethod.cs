using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{

	/// <summary>
	/// A standard method.
	/// </summary>
	public interface IStandardMethod : IValue, INotifyPropertyChanged, IComparable, IEditableObject
	{
		/// <summary>
		/// a true value will let the application know that that component
		/// is computing the measured values to altering the measured values 
		/// of other components in the same channel.
		/// </summary>
		bool IsISTDComponent { get; set; }

		/// <summary>
		/// refers to the component from which the measured values are obtained.
		/// This component has to be a ISTD enabled component that is in 
		/// the same channel.
		/// </summary>
		IComponent AssociatedISTDComponent { get; set; }

		/// <summary>
		/// can be NoISTD, Internal, Internal/External, Variable Internal, or Variable Internal/External.
		/// </summary>
		InternalStandardType InternalStandardType { get; set; }

		/// <summary>
		/// can be ISTD ResponseFactor, InternalMultiplier, ExternalMultiplier.
		/// </summary>
		StandardMethodType MethodType { get; set; }

		/// <summary>
		/// true if a specific channel is to be used instead of the peak of this component.
		/// </summary>
		bool UseChannel { get; set; }

		/// <summary>
		/// the channel to be used when UseChannel is true.
		/// Valid channel input string like in rts file.
		/// </summary>
		StringValue Channel { get; }

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>The parent.</value>
		[Browsable(false)]
		IComponent Parent { get; }

		/// <summary>
		/// Gets the available ISTD components.
		/// </summary>
		/// <returns></returns>
		IList<IComponent> GetAvailableISTDComponents();

		/// <summary>
		/// Gets the available channels.
		/// </summary>
		IList<String> GetAvailableChannels();
	}
}
