using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Enumaration to describe the injection modes
    /// </summary>
    public enum InjectionMode : int
    {
        /// <summary>
        /// Not used in injections.
        /// </summary>
        None = 0,

        /// <summary>
        /// Externally driven. This is the mode when another system
        /// controls the autosampler and we trigger it.
        /// </summary>
        External = 1,

        /// <summary>
        /// Standard injection.
        /// </summary>
        Standard = 2,

        /// <summary>
        /// Used for compatability with previous releases.
        /// </summary>
        OldInterface = 3
    };
}
