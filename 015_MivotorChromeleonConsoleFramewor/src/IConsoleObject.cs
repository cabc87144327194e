using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// The methods exposed by any view in Chromeleon (Instrument, Data, Navigator or Injection).
    /// </summary>
    public interface IConsoleObject
    {
        /// <summary>
        /// The user interface container.
        /// </summary>
        System.Windows.Forms.Control Control { get; }

        /// <summary>
        /// The object identifier.
        /// </summary>
        ConsoleObjectId ObjectId { get; }

        /// <summary>
        /// The supported features
        /// </summary>
        ConsoleFeatures SupportedFeatures { get; }

        /// <summary>
        /// Performs one or more operations on the current view.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="arguments"></param>
        void InvokeFeature(ConsoleFeatures feature, params object[] arguments);

        /// <summary>
        /// Checks to see if the view can close based on the CloseReason
        /// </summary>
        /// <param name="reason">The reason why the view would close</param>
        /// <returns>True if the view can close, False if not</returns>
        bool CanClose(CloseReason reason);

        /// <summary>
        /// Queries for the status of the view.
        /// </summary>
        /// <param name="status">This parameter can contain any form of information.</param>
        /// <returns>A collection of URIs identifying the requested items.</returns>
        Object QueryStatus(ConsoleObjectStatus status);
    }
}
