using System;
using Mivotor.Chromeleon.Common.Addins;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Default set of URI handlers.
    /// </summary>
    public enum DefaultUriHandlerSet
    {
        /// <summary>
        /// Handlers of the console.
        /// </summary>
        Console,
        
        /// <summary>
        /// No handlers.
        /// </summary>
        Empty,

        /// <summary>
        /// The handlers of the Chromeleon URIs (the name the shell gives the console's set).
        /// </summary>
        ChromeleonUris = Console
    }
    
}
