using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Defines a concentration level field.
	/// </summary>
	[CmDataContract]
	public class ConcentrationLevel : Field, ICustomField
	{
		/// <summary>
		/// Reserved names are compared case-insensitively by IsReservedName, so "Min" or "MAX" are
		/// rejected as level names too.
		/// </summary>
		static readonly string[] s_ReservedNames = { "columnname", "injectionname", "min", "max", "position", "samplename" };

		ConcentrationLevel()
		{

		}

		/// <summary>
		/// The five-argument form also registers a tolerance type under
		/// "ConcentrationLevelTolerance"; the public four-argument form leaves the level without
		/// one.
		/// </summary>
		internal ConcentrationLevel(string mappingName, 
			string shortName, 
			string longName, 
			ITypeNumeric valueType,
			ITypeNumeric toleranceType) :
			this(mappingName, shortName, longName, valueType)
		{
			if (toleranceType == null)
			{
				throw new ArgumentNullException(nameof(toleranceType));
			}
			// The key here must match the one read by ToleranceType,
			// IsToleranceTypeDefinitionChanged and CloneWithoutTolerance.
			TypeDefinitionCollectionInternal.Add("ConcentrationLevelTolerance", toleranceType);
		}

		/// <summary>
		/// Creates a new concentration level field
		/// </summary>
		/// <param name="mappingName"> </param>
		/// <param name="shortName"> </param>
		/// <param name="longName"> </param>
		/// <param name="valueType"> </param>
		public ConcentrationLevel(string mappingName, string shortName, string longName, ITypeNumeric valueType) :
			base(mappingName, shortName, longName, valueType)
		{
		}

		/// <summary>
		/// Constructor for Cloning
		/// </summary>
		/// <param name="other"> </param>
		protected ConcentrationLevel(ConcentrationLevel other) :
			base(other)
		{
		}

		/// <summary>
		/// Returns default ITypeNumeric value type
		/// </summary>
		/// <value>
		/// The type definition.
		/// </value>
		public static ITypeNumeric DefaultToleranceType
		{
			get
			{
				return ComponentDefaults.Instance.FieldTypes["ConcentrationLevel"]["ConcentrationLevelTolerance"] as ITypeNumeric;
			}
		}

		/// <summary>
		/// Returns the type definition if one exists, null otherwise
		/// </summary>
		/// <value>
		/// The type definition.
		/// </value>
		public IType TypeDefinition
		{
			get { 
				// This takes the first entry of the type collection, which the constructor chain
				// expects to be the value type; it throws if the collection is empty.
				return TypeDefinitionCollection.Values.First();
			}
		}

		/// <summary>
		/// Returns the types available for the field
		/// </summary>
		/// <returns></returns>
		public IList<IType> GetAvailableTypes()
		{
			IList<IType> types = new List<IType>();
			types.Add(new TypeNumeric());
			return types;
		}

		/// <summary>
		/// Returns the .NET type of the value for the given field type
		/// </summary>
		/// <returns></returns>
		public Type GetTypeOfAssociatedTypedValue()
		{
			return typeof(NumericValue);
		}

		#region NotImplemented
		/// <summary>
		/// Not implemented for Concentration Level Field - always returns null.
		/// </summary>
		/// <value>
		/// The type of the value item.
		/// </value>
		/// <exception cref="System.InvalidOperationException">Thrown if an item type that is not null is used to set this value</exception>
		public Type ValueItemType
		{	get
			{
				return null;
			}
			set
			{
				if (value != null)
				{
					throw new InvalidOperationException(ErrorMessages.CannotSetConcentrationLevelValueItemType);
				}
			}
		}

		/// <summary>
		/// Renames the specified field
		/// </summary>
		/// <param name="shortName"></param>
		/// <param name="longName"></param>
		public void Rename(string shortName, string longName)
		{
			m_ShortName = shortName;
			m_LongName = longName;
		}
		#endregion

		/// <summary>
		/// Case insensitive compare of two names.
		/// </summary>
		/// <param name="name1"></param>
		/// <param name="name2"></param>
		/// <returns>True if names are equal</returns>
		public static bool NamesAreEqual(string name1, string name2)
		{
			// The comparison uses the current culture, so the same pair of names can compare
			// differently under different UI cultures.
			return string.Compare(name1, name2, StringComparison.CurrentCultureIgnoreCase) == 0;
		}

		/// <summary>
		/// Returns true if the name is a reserved name.
		/// </summary>
		/// <param name="name">Name to check</param>
		/// <returns>True if the name is reserved.</returns>
		public static bool IsReservedName(string name)
		{
			bool isReserved = s_ReservedNames.Any(reservedName => NamesAreEqual(reservedName, name));
			return isReserved;
		}

		#region ICloneable and IHashable Members
		/// <summary>
		/// Clone the concentration level.
		/// </summary>
		/// <returns>Cloned concentration level.</returns>
		public override object Clone()
		{
			return new ConcentrationLevel(this);
		}

		/// <summary>
		/// Adds the concentration level's properties to the hash writer.
		/// </summary>
		/// <param name="writer">HashWriter</param>
		public override void AddToHash(IHashWriter writer)
		{
			// A level whose tolerance equals the default leaves the tolerance entry out of the
			// hash, so it hashes like a field that has no tolerance entry. Only a changed
			// tolerance goes through the base hash.
			if (IsToleranceTypeDefinitionChanged(this))
			{
				base.AddToHash(writer);
			}
			else
			{
				// The dictionary is copied so that removing the tolerance key does not alter the
				// level's own type collection.
				Dictionary<string, IType> typeDefinitionCollectionInternal = new Dictionary<string, IType>(TypeDefinitionCollectionInternal);
				typeDefinitionCollectionInternal.Remove("ConcentrationLevelTolerance");

				writer.WriteString(MappingName);
				writer.WriteElements(typeDefinitionCollectionInternal);
			}
			writer.WriteString(ShortName);
			writer.WriteString(LongName);
		}
		#endregion
		/// <summary>
		/// This returns false when the key is absent, so a level without a tolerance counts as
		/// unchanged.
		/// </summary>
		internal static bool IsToleranceTypeDefinitionChanged(IField field)
		{
			if (!field.TypeDefinitionCollection.ContainsKey(
				"ConcentrationLevelTolerance"))
			{
				return false;
			}

			ITypeNumeric defaultToleranceType = DefaultToleranceType;
			ITypeNumeric toleranceType = field.TypeDefinitionCollection["ConcentrationLevelTolerance"] as ITypeNumeric;

			if (defaultToleranceType.Equals(toleranceType))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// This builds a plain Field rather than a ConcentrationLevel, and the copy keeps every
		/// type entry except the tolerance.
		/// </summary>
		internal static IField CloneWithoutTolerance(IField field)
		{
			Dictionary<string, IType> dictionary = field.TypeDefinitionCollection.Where(
				item => item.Key != "ConcentrationLevelTolerance").ToDictionary(
					item => item.Key,
					item => item.Value);

			IField concentrationLevel_OldToleranceType =
				new Field(field.MappingName, field.ShortName, field.LongName, dictionary);

			return concentrationLevel_OldToleranceType;
		}
	}
}
