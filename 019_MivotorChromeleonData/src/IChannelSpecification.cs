/*
 * A cloneable channel specification value with a mode and a name, updatable from another
 * specification.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using System;

namespace Mivotor.Chromeleon.Data
{
	public interface IChannelSpecification : IValue, ISupportUpdate<IChannelSpecification>, ICloneable, System.ComponentModel.INotifyPropertyChanged
	{
		ChannelSpecificationMode Mode { get; set; }
		IStringValue Name { get; }
	}
}
