using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>
    /// Implementation of PropertyChangedEventArgs for changes that do not show the
    /// typed value in the Chromeleon Console.
    /// </summary>
    public class NoTypedValuePropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Create the event args
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        public NoTypedValuePropertyChangedEventArgs(string propertyName) : base(propertyName)
        {
        }
    }
}
