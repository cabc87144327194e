using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Provides information about the executing assembly.
	/// </summary>
	public static class AssemblyHelper
	{
		#region Private Methods
		/// <summary>
		/// Get the assembly attribute of the specified type.
		/// </summary>
		/// <param name="t">
		/// The target attribute.  MUST BE DERIVED FROM ATTRIBUTE.
		/// </param>
		/// <returns>
		/// True if the attribute was found.</returns>
		private static bool TryGetAssemblyAttribute<T>(out T t)
			where T:Attribute
		{
			// Get the executing assembly.
			Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

			// Get its attributes.
			object[] customAttributes = assembly.GetCustomAttributes( typeof(T), true );
			// The entry assembly is preferred so the values describe the host executable, with the
			// executing assembly as the fallback. Only the first match is used. No match yields
			// null and a return of false.
			t = customAttributes.FirstOrDefault() as T;
			return null != t;
		}
		#endregion
		
		#region Public static properties

		/// <summary>
		/// Gets the manufacturer (For example, "Mivotor").
		/// </summary>
		public static string CompanyFullName
		{
			get
			{
				AssemblyCompanyAttribute companyAttribute;
				if (TryGetAssemblyAttribute(out companyAttribute))
				{
					return companyAttribute.Company;
				}
				// The fixed fallbacks in these properties apply only when the assembly lacks the
				// attribute.
				return "Example Instruments Inc.";
			}
		}

		/// <summary>
		/// Gets the manufacturer short name (For example, "Mivotor").
		/// </summary>
		public static string Company { get { return "Mivotor"; }}

		/// <summary>
		/// Gets the Product name (For example, "Chromeleon").
		/// </summary>
		public static string Product
		{
			get
			{
				AssemblyProductAttribute productAttribute;
				if (TryGetAssemblyAttribute(out productAttribute))
				{
					return productAttribute.Product;
				}
				return "Chromeleon";
			}
		}

		/// <summary>
		/// Gets the current assembly version, as string.
		/// </summary>
		public static string Version
		{
			get
			{
				AssemblyFileVersionAttribute fileVersionAttribute;
				// This reports the file version attribute, not the assembly version. It defaults
				// to "1.0".
				if (TryGetAssemblyAttribute(out fileVersionAttribute))
				{
					return fileVersionAttribute.Version;
				}
				return "1.0";
			}
		}

		/// <summary>
		/// Gets the directory that the executing assembly is in.
		/// </summary>
		public static string InstallationPath
		{
			// Unlike the attribute properties, this uses the executing assembly, so it gives this
			// library's folder rather than the entry executable's.
			get
			{
				// Get the executing assembly.
				Assembly appAssembly = Assembly.GetExecutingAssembly();
				// Get the assembly's local file path.
				string assemblyFile;
				string appAssemblyCodeBase = appAssembly.CodeBase;
				// CodeBase holds the original location even when the assembly is shadow-copied.
				// Location is used when CodeBase is empty or not a file URI.
				if (String.IsNullOrEmpty(appAssemblyCodeBase) || !new Uri(appAssemblyCodeBase).IsFile)
				{
					assemblyFile = appAssembly.Location;
				}
				else
				{
					assemblyFile = new Uri(appAssembly.CodeBase).LocalPath;
				}
				// Parse out the directory of the assembly.
				return Path.GetDirectoryName(assemblyFile);
			}
		}

		/// <summary>
		/// Gets the folder name of the application data folder relative to either
		/// the CommonApplicationData or the UserAppData.
		/// </summary>
		public static string RelativeProductDataFolder
		{
			// Something like: FolderPath = Path.Combine(SpecialFolder.CommonApplicationData, "Mivotor\Chromeleon 6.8");
			get { return Company + "\\" + Product; }
		}

		#endregion
	}
}
