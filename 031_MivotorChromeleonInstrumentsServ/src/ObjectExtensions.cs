/*
 * Extension methods that test any reference for null, or a string for null or empty, so these
 * checks read as calls and work even on a null receiver.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>Null checks written as calls on the value.</summary>
    internal static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
