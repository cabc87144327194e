/*
 * Describes a linked instrument by its name, its instrument server name and an address.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface IAssociatedInstrument : ISimpleItem, INotifyPropertyChanged, ICloneable, IDisposable
	{
		String InstrumentName { get; }
		String InstrumentServerName { get; }
		Uri Address { get; }
	}
}
