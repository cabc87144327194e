using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.Qualification
{
    /// <summary>
    /// Names the data item a qualification generated, so the console can reload it and navigate to it.
    /// Written from its callers in 005 (ShellForm's qualification menu).
    /// </summary>
    public class DataItemEventArgs : EventArgs
    {
        public DataItemEventArgs(Uri dataItemUri)
        {
            DataItemUri = dataItemUri;
        }

        /// <summary>The address of the generated data item.</summary>
        public Uri DataItemUri { get; private set; }
    }
}
