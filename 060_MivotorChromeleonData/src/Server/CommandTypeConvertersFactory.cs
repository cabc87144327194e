using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides a factory to create multiple command type converters at once
	/// </summary>
	internal static class CommandTypeConvertersFactory
	{
		#region Constants

		/// <summary>
		/// Application types the current database implementation works with 
		/// </summary>
		private static readonly Type[] s_ApplicationTypes = new[]
		{
			typeof(int),
			typeof(long),
			typeof(bool),
			typeof(double),
			typeof(string),
			typeof(DateTime),
			typeof(Guid),
			typeof(byte[])
		};

		#endregion

		#region Methods

		/// <summary>
		/// Creates all converters required by the current database
		/// </summary>
		/// <param name="adoProvider">ADO.NET provider</param>
		/// <returns>Dictionary of application types and corresponding command type converters</returns>
		public static IReadOnlyDictionary<Type, ICommandTypeConverter> CreateConverters(string adoProvider)
		{
			// An unknown provider fails in GetFactory before any converter is created.
			if (string.IsNullOrEmpty(adoProvider))
			{
				throw new StringArgumentNullOrEmptyException("adoProvider");
			}

			var dict = new Dictionary<Type, ICommandTypeConverter>();

			ICommandTypeConverterFactory factory = CommandTypeConverterFactories.GetFactory(
				adoProvider
			);

			// Every type in s_ApplicationTypes must be supported by every factory, or
			// CreateConverter throws and no dictionary is returned; the types in the array must
			// stay distinct, or Add throws.
			foreach (Type applicationType in s_ApplicationTypes)
			{
				var converter = factory.CreateConverter(applicationType);
				dict.Add(applicationType, converter);
			}

			return dict;
		}

		#endregion
	}
}
