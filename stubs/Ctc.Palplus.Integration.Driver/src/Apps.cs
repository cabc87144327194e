// Stand-in for the PAL integration driver library: the launcher of the vendor's companion
// applications (terminal, 3D viewer). None of them exists on this machine, so the launcher reports
// them as not started and not compatible, and starts nothing.
using System;

namespace Ctc.Palplus.Integration.Driver.Apps
{
    public interface IPalApp
    {
        void WaitForInputIdle();

        /// <summary>Blocks until the application exits.</summary>
        void WaitForFinish();

        void Close();
    }

    public interface IPalPlusAppsLauncherService
    {
        bool IsStarted(string appName);

        /// <summary>False (with the reason) when the application cannot run with this driver.</summary>
        bool CheckCompatibility(out string reason);

        IPalApp Start(string appName);
    }

    public static class TerminalAppInfo
    {
        public const string Name = "Terminal";
    }

    public static class Pal3DViewerAppInfo
    {
        public const string Name = "Pal3DViewer";
    }
}

namespace Ctc.Palplus.Integration.Driver.Implementation
{
    using Ctc.Palplus.Integration.Driver.Apps;

    public class SimulatedAppsLauncherService : IPalPlusAppsLauncherService
    {
        public bool IsStarted(string appName)
        {
            return false;
        }

        public bool CheckCompatibility(out string reason)
        {
            reason = "The companion applications of the autosampler are not installed on this machine.";
            return false;
        }

        public IPalApp Start(string appName)
        {
            throw new InvalidOperationException("The application '" + appName + "' is not installed on this machine.");
        }
    }
}

namespace Ctc.Palplus.Integration.Controls.Base
{
    using System.Windows.Forms;

    /// <summary>Shows the wait cursor until disposed.</summary>
    public sealed class WaitCursorBlock : IDisposable
    {
        private readonly Cursor m_previous = Cursor.Current;

        public WaitCursorBlock()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_previous;
        }
    }
}
