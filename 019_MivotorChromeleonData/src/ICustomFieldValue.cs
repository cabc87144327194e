/*
 * Pairs a custom field with its current value; it is cloneable and change-notifying.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldValue: INotifyPropertyChanged, ICloneable
	{
		IValue Value { get; }
		ICustomField CustomField { get; }
	}
}
