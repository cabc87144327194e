using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a concentration level tolerance value referencing a <see cref="ConcentrationLevel"/> object according the system suitability setup.
	/// </summary>
    [CmDataContract( KnownTypes = "GetKnownTypes" )]
    public class ConcentrationLevelToleranceValue : ConcentrationLevelValue
	{
		/// <summary>
		/// Parameterless constructor is required for ConcentrationLevelValue serialization.
		/// </summary>
        protected ConcentrationLevelToleranceValue()
        {
        }

        public static readonly string PropertyToleranceValueSuffix = "_Tolerance";

        #region ICloneable Members

        /// <summary>
        /// The tolerance's numeric type comes from toleranceType. The base stores the level
        /// reference as given, without cloning.
        /// </summary>
        public ConcentrationLevelToleranceValue(ConcentrationLevel concentrationLevel, ITypeNumeric toleranceType)
            :base(concentrationLevel,toleranceType)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other"></param>
        protected ConcentrationLevelToleranceValue(ConcentrationLevelToleranceValue other)
            : base(other)
        {
        }

        /// <summary>
        /// Creates a clone of this ConcentrationLevelValue instance.
        /// </summary>
        public override object Clone()
        {
            // Overridden so a clone made through the base type keeps the tolerance type.
            return new ConcentrationLevelToleranceValue( this );
        }

        #endregion

        #region CmSerialization

        /// <summary>
        /// The contract attribute on this class names GetKnownTypes and the base method is private,
        /// so this class declares its own list with the same two types.
        /// </summary>
        static List<Type> s_KnownTypeList;
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(ConcentrationLevel));
                s_KnownTypeList.Add(typeof(NumericValue));
            }
            return s_KnownTypeList;
        }

        #endregion

    }
}
