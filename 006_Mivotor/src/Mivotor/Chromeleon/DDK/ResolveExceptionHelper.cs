/*
 * Resolves assembly loads the runtime could not satisfy, with a method that matches
 * ResolveEventHandler. It first returns an already loaded assembly with the same full name and
 * then returns null for names it is not meant to look up. Otherwise it tries the DLL of that name
 * in the installation directory read from the registry. A load exception goes to Module1.kz with
 * the host pointer, and the method returns null, which leaves the request unresolved.
 */
using System;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using System.IO;

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>
  /// This helper class resolves assemblies the CLR can't find and reports 
  /// load failures to the host.  
  /// </summary>
  internal class ResolveExceptionHelper
  {
    unsafe private CmDDKCfgHost* m_ActCmDDKCfgHost;
    unsafe public ResolveExceptionHelper(CmDDKCfgHost* actCmDDKCfgHost) 
    { 
      m_ActCmDDKCfgHost = actCmDDKCfgHost; 
    }

		unsafe public Assembly MyResolveEventHandler( object sender, ResolveEventArgs args )
		{
			Assembly loadedAssembly = null;
			Exception LoadAssemblyExc = null;
			System.Text.StringBuilder sbUserInterface;

			foreach( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
			{
					if( args.Name == assembly.FullName ) 
						return assembly;
			}

			if ( string.IsNullOrEmpty( args.Name ) )
				return null;
			string[] arrInfo = args.Name.Split( new char[] { ',' } );
			string name = arrInfo[ 0 ];
			string version = arrInfo.Length > 2 ? arrInfo[ 2 ] : string.Empty;

			if	( name.EndsWith( "XmlSerializers", StringComparison.OrdinalIgnoreCase ) 
				|| name.Contains( "ACQUITYServer" )
				|| name.Contains( "Mivotor.CmLzmaImplementation" )
				|| ( name.EndsWith( ".resources" ) && ( !version.EndsWith( "neutral" ) ) ) )
			{
				return null;
			}

			// If we get here, it means we're trying to load an assembly from the installation directory of CmDDK
			string ccSinglePath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Agilent Technologies\\InstrumentControlFramework\\Inst1";
			string instDir = (string)Registry.GetValue(ccSinglePath, "INSTALLATIONDIRECTORY", "");
			// GetValue returns null when the key is missing. An empty value leaves fileToLoad as a
			// bare relative file name.
			if (instDir == null)
				return null;

			string fileToLoad = Path.Combine(instDir, name + ".dll").TrimEnd(Path.DirectorySeparatorChar);
				try
				{
					loadedAssembly = Assembly.LoadFrom(fileToLoad);
					if (loadedAssembly != null)
						return loadedAssembly;

				}
				catch (Exception exc) 
				{
					LoadAssemblyExc = exc;
					sbUserInterface = new System.Text.StringBuilder();
					sbUserInterface.AppendLine("Can't find assembly\n"); 
					sbUserInterface.AppendLine(args.Name);
					sbUserInterface.AppendLine("\n! Please check your installation !");
					sbUserInterface.AppendLine("\nThis message is also reported in the system event log");

					if(LoadAssemblyExc != null)
						Module1.kz (m_ActCmDDKCfgHost, LoadAssemblyExc);
				} 
			return null;
		}
  }
}
