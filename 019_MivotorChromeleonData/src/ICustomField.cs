using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// User defined field whose value type is chosen from GetAvailableTypes.
	/// </summary>
	public interface ICustomField : IField, INotifyPropertyChanged
	{
		IType TypeDefinition { get; }

		IList<IType> GetAvailableTypes();
		/// <summary>
		/// .NET type of the values stored for this field.
		/// </summary>
		Type GetTypeOfAssociatedTypedValue();

		/// <summary>
		/// ValueItemType defines the type used to store the values for this custom field in the data system's datastore.
		/// A type is selected which is then used to store all values (of all custom fields in that custom field collection)
		/// using the most suitable storage type.
		/// I.e. for custom field collections with IntType fields, only values of type int will be stored in the datastore
		/// which are then converted back into the desired types.
		/// </summary>
		Type ValueItemType { get; set;}
	}
}
