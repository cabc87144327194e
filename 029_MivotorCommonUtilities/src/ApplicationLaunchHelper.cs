using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Provides methods to launch Chromeleon applications.
	/// </summary>
	public static class ApplicationLaunchHelper
	{

		/// <summary>
		/// Tests if a given task requires admin rights on this machine and 
		/// if it can be launched by the current process.
		/// Optionally displays a message.
		/// </summary>
		/// <remarks>If the application is configured for using Windows Vista AutoElevation,
		/// the launch can proceed as the application will be restarted by Windows if necessary.
		/// </remarks>
		/// <param name="task"></param>
		/// <param name="showDeniedMessageBox"></param>
		/// <returns></returns>
		public static bool CanLaunchAdminTask(string task, bool showDeniedMessageBox)
		{
			// On Vista or later (major version 6 and up) this always passes, and elevation is left
			// to Windows. Only older systems require the current user to be an administrator.
			if (!IsOsVistaOrHigher() && !IsUserAdmin())
			{
				if (showDeniedMessageBox)
				{
					string message = string.Format(Properties.Resources.ErrorNeedAdministratorRights, task);
					MessageBox.Show(null, message, Application.ProductName,
						 MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return false;
			}
			return true;
		}


		/// <summary>
		/// Tests if a given task requires admin rights on this machine and 
		/// if it can be launched by the current process. If it cannot be launched 
		/// an exception is thrown. The task is included in the exception message.
		/// </summary>
		/// <remarks>If the application is configured for using Windows Vista AutoElevation,
		/// the launch can proceed as the application will be restarted by Windows if necessary.
		/// </remarks>
		/// <param name="task"></param>
		/// <exception cref="ApplicationException"/>
		public static void CheckCanLaunchAdminTask(string task)
		{
			// This follows the same rule as CanLaunchAdminTask, but it reports a refusal by
			// throwing instead of returning false.
			if (!IsOsVistaOrHigher() && !IsUserAdmin())
			{
				 throw new ApplicationException(string.Format(
					Properties.Resources.ErrorNeedAdministratorRights, task));
			}
		}


		/// <summary>
		/// Launches an application in the installation folder of chromeleon.
		/// </summary>
		/// <param name="applicationName"></param>
		/// <param name="waitForAppVisible"></param>
		/// <param name="arguments"></param>
		/// <returns>The process object. Can be used to for example wait for application exit.</returns>
		public static Process LaunchApplication(string applicationName, bool waitForAppVisible, 
			string arguments = "")
		{
			// The path is resolved against the executable's folder, not the working directory. A
			// rooted applicationName replaces that folder, as Path.Combine does.
			string appPath = Path.Combine(Application.StartupPath, applicationName);
			ProcessStartInfo startInfo = new ProcessStartInfo(appPath, arguments);
			// Start failures, such as a missing file, propagate to the caller.
			// TryLaunchApplication is the variant that catches them.
			Process process = Process.Start(startInfo);

			if (waitForAppVisible)
			{
				WaitForMainWnd(process);
			}

			return process;
		}


		/// <summary>
		/// Launches a process as an asynchronous task. The process must be in the folder of the
		/// calling executable.
		/// </summary>
		/// <remarks>
		/// This method is useful in cases where the process may require some time to exit, or might not exit at all.
		/// If you don't need to wait for the task to complete and just want to process the exit then
		/// you can add a continuation to the task. e.g.
		///		<code> RunProcessAsync(fileName, waitForAppVisible, null).Continuation(existingtask => MessageBox.Show("process finished")); </code>
		/// </remarks>
		/// <param name="fileName"></param>
		/// <param name="waitForAppVisible"></param>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public static Task RunProcessAsync(string fileName, bool waitForAppVisible, string arguments)
		{
			var fullPath = Path.Combine(Application.StartupPath, fileName);
			// the process to run
			var process = new Process()
			{
				StartInfo =
				{
				 FileName = fullPath,
				 Arguments = arguments
				},
				EnableRaisingEvents = true
			};
			
				// add an exit handler to dispose of the process object 
				EventHandler exitEventHandler = null;

				// The handler is declared before it is assigned so the lambda can refer to itself
				// and unsubscribe.
				exitEventHandler = new EventHandler((object sender, EventArgs args) =>
				{
					lock (process)
					{
						process.Dispose();
					}
					process.Exited -= exitEventHandler;
				});
				// The handler is subscribed before Start so an early exit is still seen. Exited
				// only fires because EnableRaisingEvents is true.
				process.Exited += exitEventHandler;
			
			// if caller wants to wait for launch to complete then wait for app to be visible in a task
			if (waitForAppVisible)
			{
				// Start and the window wait, of up to 10 seconds, run on a pool thread. A start
				// failure faults the returned task.
				return Task.Factory.StartNew(() =>
				{
					lock (process)
					{
						process.Start();
						WaitForMainWnd(process);
					}
				});
			}
			else
			{// otherwise return an upstarted task as soon as process is started
				// The task completes as soon as Start returns, not when the process exits. A start
				// failure is stored in the task instead of being thrown.
				var tcs = new TaskCompletionSource<bool>();
				try
				{
					process.Start();
					tcs.SetResult(true);
				}
				catch(Exception e)
				{
					tcs.SetException(e);
				}
				return tcs.Task;
			}
		}


		/// <summary>
		/// Launches a process as an asynchronous task. The process must be in the folder of the
		/// calling executable.
		/// </summary>
		/// <remarks>
		/// This method is useful in cases where the process may require some time to exit, or might not exit at all.
		/// If you don't need to wait for the task to complete and just want to process the exit then
		/// you can add a continuation to the task. e.g.
		///		<code> RunProcessAsync(fileName, waitForAppVisible, null).Continuation(existingtask => MessageBox.Show("process finished")); </code>
		/// </remarks>
		/// <param name="fileName"></param>
		/// <param name="waitForAppVisible"></param>
		/// <returns></returns>
		public static Task RunProcessAsync(string fileName, bool waitForAppVisible = true)
		{
			// In this overload the task completes when the process exits, not when it starts or
			// shows a window.
			var tcs = new TaskCompletionSource<bool>();

			Task.Factory.StartNew(() =>
			{
				var fullPath = Path.Combine(Application.StartupPath, fileName);
				var process = new Process() {StartInfo = {FileName = fullPath}, EnableRaisingEvents = true};
				process.Exited += new EventHandler((object sender, EventArgs args) =>
					{
						tcs.SetResult(true);
						process.Dispose();
					});
				try
				{
					process.Start();
					if (waitForAppVisible)
					{
						WaitForMainWnd(process);
					}
				}
				catch (Exception e)
				{
					// A start failure faults the task. Exited does not follow, because no process
					// ran.
					tcs.SetException(e);
				}
			});
			return tcs.Task;
		}


		/// <summary>
		/// Launches an application in the installation folder of chromeleon.
		/// Never throws exceptions.
		/// </summary>
		/// <param name="showFailureMessageBox">
		/// True to show a message box if the application could not be launched.
		/// </param>
		/// <returns></returns>
		public static bool TryLaunchApplication(string applicationName, bool waitForAppVisible, 
			bool showFailureMessageBox)
		{
			try
			{
				// Any exception, including one raised during the window wait, is turned into
				// false.
				LaunchApplication(applicationName, waitForAppVisible, "");
				return true;
			}
			catch (Exception ex)
			{
				if (showFailureMessageBox)
				{
					string message = string.Format(Properties.Resources.OpenApplicationError, 
						applicationName, ex.Message);
					MessageBox.Show(null, message, Application.ProductName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return false;
			}
		}

		/// <summary>
		/// Tests if the process running in admin mode (can it access protected resources of the registry 
		/// and filesystem).
		/// </summary>
		internal static bool IsUserAdmin()
		{
			// If no identity is available, the user is treated as not being an administrator.
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			if (identity != null)
			{
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			return false;
		}

		internal static bool IsOsVistaOrHigher()
		{
			// Vista is 6.0, so any later release with a higher version also passes.
			return Environment.OSVersion.Version.Major >= 6; // For Windows Vista Version = 6.0
		}

		/// <summary>
		/// Waits for the main window of the process to be created and make visible.
		/// </summary>
		/// <returns>True if the main window got displayed, false if the method timed out.</returns>
		internal static bool WaitForMainWnd(Process process)
		{
			// The method polls every 100 ms for at most 10000 ms, which is up to 100 checks. It
			// sleeps before the first check.
			const int sleepInterval = 100; 
			const int timeoutMs = 10000;
			int totalSleep = 0;
			
			while (totalSleep < timeoutMs)
			{
				Thread.Sleep(sleepInterval);
				totalSleep += sleepInterval;
				// A process that has exited will never show a window, so the method stops waiting.
				if (process.HasExited)
				{
					return false;
				}
				// Process caches MainWindowHandle. Without Refresh, every read would return the
				// first value it saw.
				process.Refresh();
				IntPtr handle = process.MainWindowHandle;
				if (handle != IntPtr.Zero)
				{
					NativeMethods.SetForegroundWindow(handle);
					return true;
				}
			}
			return false;
		}
	}
}
