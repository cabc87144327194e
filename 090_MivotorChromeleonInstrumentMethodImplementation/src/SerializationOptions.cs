using System;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>How a method is stored and read back.</summary>
    [Flags]
    public enum SerializationOptions
    {
        None = 0,

        /// <summary>As a template: stored without the instrument it was bound to, read back unbound.</summary>
        AsTemplate = 1,

        /// <summary>Data blocks of a type this installation does not know are left out instead of failing the read.</summary>
        IgnoreMissingSubclass = 2
    }
}
