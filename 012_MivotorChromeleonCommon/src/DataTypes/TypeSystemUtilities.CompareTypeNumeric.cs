namespace Mivotor.Chromeleon.Common.DataTypes
{
    public static partial class TypeSystemUtilities
    {
        /// <summary>
        /// Both missing, or numeric types that allow the same values and show them alike (default,
        /// digits, unit, range and named values).
        /// </summary>
        public static bool CompareTypeNumeric(ITypeNumeric typeA, ITypeNumeric typeB, bool compareDeep)
        {
            return CompareType(typeA, typeB);
        }
    }
}
