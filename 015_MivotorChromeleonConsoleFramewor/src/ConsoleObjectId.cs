using System;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Identifies the Console objects.
    /// </summary>
    public enum ConsoleObjectId
    {
        /// <summary>
        /// Instrument Navigation Pane
        /// </summary>
        InstrumentNavigator,

        /// <summary>
        /// Instrument View
        /// </summary>
        InstrumentView,

        /// <summary>
        /// Data Navigation Pane
        /// </summary>
        DataNavigator,

        /// <summary>
        /// Data View
        /// </summary>
        DataView,

        /// <summary>
        /// Injection Query View
        /// </summary>
        InjectionQueryView,

        /// <summary>
        /// Software eWorkflow Navigator
        /// </summary>
        eWorkflowNavigator,

        /// <summary>
        ///  Software eWorkflow View
        /// </summary>
        eWorkflowView,

        /// <summary>
        /// Dashboard Navigator
        /// </summary>
        DashboardNavigator,

        /// <summary>
        /// Dashboard View
        /// </summary>
        DashboardView,
    }
}
