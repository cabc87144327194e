#define CODE_ANALYSIS
using System;
using System.IO;
using log4net.Appender;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Overrides the <see cref="log4net.Appender.RollingFileAppender.File"/> property to make relative file names
	/// to be CommonApplicationData folder relative.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", 
		"CA1704:IdentifiersShouldBeSpelledCorrectly", 
		Justification = "The name \"appender\" is used by the log4net base class.")]
	public class ApplicationDataRollingFileAppender : RollingFileAppender
	{
		/// <summary>
		/// Initializes a new instance of the ApplicationDataRollingFileAppender class.
		/// </summary>
		public ApplicationDataRollingFileAppender()
		{
		}

		/// <summary>
		/// Gets or sets the file.
		/// </summary>
		/// <value>The file.</value>
		/// <example>
		/// An unrooted file name results in a file within the CommonApplicationData Windows folder.
		/// <code title="Example of unrooted file name.">
		/// WriteDebug("Current file is: " + appender.File);
		/// appender.File = "MyAppData.log";
		/// WriteDebug("New file is: " + appender.File);
		/// </code>
		/// </example>
		public override string File
		{
			// The getter returns the path the setter stored, so after assigning a relative name it
			// reads back the combined path rather than the name given.
			get
			{
				return base.File;
			}
			set
			{
				string targetPath;
				// Rooted paths are passed through unchanged. Only relative names are placed under
				// the machine-wide application data folder.
				if (Path.IsPathRooted(value))
				{
					targetPath = value;
				}
				else
				{           
					Environment.SpecialFolder appData = Environment.SpecialFolder.CommonApplicationData;
					string appRoot = Environment.GetFolderPath(appData);
					// For Vista it may return null.
					if (!string.IsNullOrEmpty(appRoot) && Directory.Exists(appRoot))
					{
						// For example, "Logs\app.log" with a folder of "C:\ProgramData" gives
						// "C:\ProgramData\Logs\app.log".
						targetPath = Path.Combine(appRoot, value);
					}
					else
					{
						// If the folder path is empty or the folder does not exist, the relative
						// name is kept as given.
						targetPath = value;
					}
				}

				base.File = targetPath;
			}
		}
	}
}
