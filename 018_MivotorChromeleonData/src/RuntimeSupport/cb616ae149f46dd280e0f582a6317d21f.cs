/*
 * Holds small internal helper types: a factory that allocates byte arrays and a set of sealed
 * classes that each expose one static readonly field of their own type. None of the holder classes
 * declares a constructor or a field initializer, so the shown code never sets any Instance field.
 * Every type here is internal, so it is reachable only from inside its assembly.
 */
namespace RuntimeSupport {
    /// <summary>
    /// Declares no constructor, so the compiler supplies a public parameterless one, although the
    /// static Create is the only member.
    /// </summary>
    internal sealed class ByteArrayFactory {
        /// <summary>
        /// Returns a new zero-filled array of exactly length bytes; a length of 0 gives an empty
        /// array, and a negative length makes the array creation throw an OverflowException.
        /// </summary>
        internal static byte[] Create(int length) {
            return new byte[length];
        }
    }
    internal sealed class InstanceHolder01 {
        /// <summary>
        /// Has no initializer and the class declares no static constructor, so this readonly field
        /// keeps its default value of null.
        /// </summary>
        internal static readonly InstanceHolder01 Instance;
    }
    internal sealed class InstanceHolder02 {
        internal static readonly InstanceHolder02 Instance;
    }
    internal sealed class InstanceHolder03 {
        /// <summary>
        /// Because the class is sealed and cannot be derived from, protected internal gives no
        /// access beyond internal; the field is still null for the same reason as the others.
        /// </summary>
        protected internal static readonly InstanceHolder03 Instance;
    }
    internal sealed class InstanceHolder04 {
        internal static readonly InstanceHolder04 Instance;
    }
    internal sealed class InstanceHolder05 {
        internal static readonly InstanceHolder05 Instance;
    }
    internal sealed class InstanceHolder06 {
        protected internal static readonly InstanceHolder06 Instance;
    }
    internal sealed class InstanceHolder07 {
        protected internal static readonly InstanceHolder07 Instance;
    }
    internal sealed class InstanceHolder08 {
        protected internal static readonly InstanceHolder08 Instance;
    }
    internal sealed class InstanceHolder09 {
        internal static readonly InstanceHolder09 Instance;
    }
    internal sealed class InstanceHolder10 {
        internal static readonly InstanceHolder10 Instance;
    }
    internal sealed class InstanceHolder11 {
        internal static readonly InstanceHolder11 Instance;
    }
    internal sealed class InstanceHolder12 {
        internal static readonly InstanceHolder12 Instance;
    }
    internal sealed class InstanceHolder13 {
        protected internal static readonly InstanceHolder13 Instance;
    }
    internal sealed class InstanceHolder14 {
        protected internal static readonly InstanceHolder14 Instance;
    }
    internal sealed class InstanceHolder15 {
        protected internal static readonly InstanceHolder15 Instance;
    }
    internal sealed class InstanceHolder16 {
        internal static readonly InstanceHolder16 Instance;
    }
    internal sealed class InstanceHolder17 {
        internal static readonly InstanceHolder17 Instance;
    }
    internal sealed class InstanceHolder18 {
        protected internal static readonly InstanceHolder18 Instance;
    }
    internal sealed class InstanceHolder19 {
        protected internal static readonly InstanceHolder19 Instance;
    }
    internal sealed class InstanceHolder20 {
        protected internal static readonly InstanceHolder20 Instance;
    }
    internal sealed class InstanceHolder21 {
        internal static readonly InstanceHolder21 Instance;
    }
    internal sealed class InstanceHolder22 {
        internal static readonly InstanceHolder22 Instance;
    }
    internal sealed class InstanceHolder23 {
        internal static readonly InstanceHolder23 Instance;
    }
    internal sealed class InstanceHolder24 {
        internal static readonly InstanceHolder24 Instance;
    }
    internal sealed class InstanceHolder25 {
        protected internal static readonly InstanceHolder25 Instance;
    }
    internal sealed class InstanceHolder26 {
        protected internal static readonly InstanceHolder26 Instance;
    }
    internal sealed class InstanceHolder27 {
        protected internal static readonly InstanceHolder27 Instance;
    }
    internal sealed class InstanceHolder28 {
        protected internal static readonly InstanceHolder28 Instance;
    }
    internal sealed class InstanceHolder29 {
        internal static readonly InstanceHolder29 Instance;
    }
    internal sealed class InstanceHolder30 {
        protected internal static readonly InstanceHolder30 Instance;
    }
    internal sealed class InstanceHolder31 {
        internal static readonly InstanceHolder31 Instance;
    }
    internal sealed class InstanceHolder32 {
        internal static readonly InstanceHolder32 Instance;
    }
    internal sealed class InstanceHolder33 {
        /// <summary>
        /// Ends the holder series; as with every holder above, only code inside the assembly can
        /// reach this Instance field.
        /// </summary>
        protected internal static readonly InstanceHolder33 Instance;
    }
}
