using System;

namespace CommandLine
{
    /// <summary>
    /// The types of arguments allowed to be passed in from the command line.
    /// The ArgumentAttribute takes multiple ArgumentTypes values, allowing
    /// you to mix and match the options available.
    /// </summary>
    [Flags]
    public enum ArgumentTypes
    {
        /// <summary>
        /// The argument is required, and an error will be generated if the
        /// parser finishes without setting a value with this argument. If there
        /// is no default value on the property and no value is provided to this
        /// argument, the property may not have its value initialized.
        /// </summary>
        Required = 1,
        /// <summary>
        /// The argument may be specified at most once. If an argument is 
        /// set more than once an error is generated.
        /// </summary>
        Unique = 2,
        /// <summary>
        /// The argument may have multiple values.
        /// </summary>
        Multiple = 4,
        /// <summary>
        /// The default setting for an argument - no flags set.
        /// </summary>
        AtMostOnce = 0,
        /// <summary>
        /// The argument can appear multiple times, but the LAST value in the
        /// argument list is what gets set to the bound property.
        /// </summary>
        LastOccurenceWins = Multiple,
        /// <summary>
        /// A shortcut for Unique | Multiple, which allows the
        /// argument to accept multiple values, each separated by a single delimiter.
        /// </summary>
        MultipleUnique = Unique | Multiple,
    }

    /// <summary>
    /// Callback used to handle errors.
    /// </summary>
    public delegate void ErrorReporter(string message);

}
