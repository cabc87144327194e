using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// This class adds a flag to the serialization scope
	/// that can be retrieved by code that is involved in Xml serialization.
	/// </summary>
	internal class SmartDetectionSerializationScope : IDisposable
	{
		private const string SmartDetectionSerializationFlagsId = "SmartDetectionSerializationFlags";
		private readonly ICmSerializationConditions m_Conditions;
		private readonly Boolean m_PreviouslyDefined;
		private readonly SmartDetectionSerializationFlags m_PreviousFlags;

		/// <summary>
		/// This constructor adds the serialization flag to the scope
		/// with the given conditions.
		/// </summary>
		/// <param name="conditions">
		/// the serialization conditions for the serialization/unserialization in this scope
		/// </param>
		/// <param name="flags">the flags to add to the scope</param>
		public SmartDetectionSerializationScope(ICmSerializationConditions conditions, SmartDetectionSerializationFlags flags)
		{
			if (conditions == null)
				throw new ArgumentNullException("conditions");

			m_Conditions = conditions;
			// The earlier value is captured before it is overwritten, so Dispose can restore it;
			// absence is tracked separately because None is also a legal stored value.
			m_PreviouslyDefined = TryGetFlags(conditions, out m_PreviousFlags);

			conditions.AddDefine(SmartDetectionSerializationFlagsId, flags);
		}

		/// <summary>
		/// This method removed the serialization flag from the serialization scope.
		/// </summary>
		public void Dispose()
		{
			// The define is removed before the saved value is put back, so nested scopes unwind to
			// the outer scope's flags, provided they are disposed in reverse order of creation.
			m_Conditions.RemoveDefine(SmartDetectionSerializationFlagsId);

			if (m_PreviouslyDefined)
				m_Conditions.AddDefine(SmartDetectionSerializationFlagsId, m_PreviousFlags);
		}

		private static bool TryGetFlags(ICmSerializationConditions conditions, out SmartDetectionSerializationFlags flags)
		{
			if (conditions == null)
				throw new ArgumentNullException("conditions");

			flags = SmartDetectionSerializationFlags.None;

			var definedValue = conditions.GetDefinedValue(SmartDetectionSerializationFlagsId);

			// A stored value of another type makes this cast throw InvalidCastException.
			if (definedValue != null)
				flags = (SmartDetectionSerializationFlags) definedValue;

			// Returns true even when the stored flags equal None, which lets callers tell
			// "explicitly none" from "never set".
			return definedValue != null;
		}

		/// <summary>
		/// This method gets the serialization flags from the passed in serialization conditions.
		/// The flags are set in a <see cref="SmartDetectionSerializationScope"/>.
		/// </summary>
		/// <param name="conditions">the serialization conditions to get the flags from</param>
		/// <returns>
		/// the flags if <paramref name="conditions"/> had them.
		/// Otherwise <see cref="SmartDetectionSerializationFlags.All"/> is returned.
		/// </returns>
		public static SmartDetectionSerializationFlags GetFlags(ICmSerializationConditions conditions)
		{
			// With no enclosing scope every option counts as active, so plain serialization keeps
			// full behaviour.
			if (!TryGetFlags(conditions, out var flags))
				flags = SmartDetectionSerializationFlags.All;

			return flags;
		}
	}
}
