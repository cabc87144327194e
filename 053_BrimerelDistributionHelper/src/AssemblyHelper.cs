/*
 * Loads assemblies the runtime cannot find on its own, either from the executing assembly's
 * manifest resources or from a .dll beside it. Both public methods have the ResolveEventArgs
 * handler shape and return null when nothing fits, so the runtime goes on with its normal failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Brimerel.Distribution.Helper
{
    internal static class AssemblyHelper
    {
        internal static Assembly ResolveEmbeddedAssemblyEventHandler(object sender, ResolveEventArgs eventArgs)
        {
            return ResolveEmbeddedAssembly(string.Format(
                CultureInfo.InvariantCulture, "{0}.dll", new AssemblyName(eventArgs.Name).Name)) ?? ResolveEmbeddedAssembly(
                string.Format(CultureInfo.InvariantCulture, "{0}.exe", new AssemblyName(eventArgs.Name).Name));
        }

        private static Assembly ResolveEmbeddedAssembly(string resourceName)
        {
            try
            {
                var resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

                // The match is a case-insensitive suffix test because resource names carry a
                // namespace prefix; each matching resource is tried in turn until one loads.
                foreach (var resource in resources.Where(item => item.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase)))
                {
                    // A resource that fails to read or load is skipped, so the next candidate
                    // still gets its chance.
                    try
                    {
                        using (var inStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                        {
                            if (inStream == null)
                            {
                                continue;
                            }

                            var assemblyData = new byte[inStream.Length];
                            inStream.Read(assemblyData, 0, assemblyData.Length);
                            return Assembly.Load(assemblyData);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        internal static Assembly ResolveSatelliteAssemblyEventHandler(object sender, ResolveEventArgs eventArgs)
        {
            try
            {
                var assemblyName = new AssemblyName(eventArgs.Name);

                // These requests get null at once, so the runtime does its own fallback for them
                // instead of looking for a .dll of that name.
                if (assemblyName.Name.EndsWith(".XmlSerializers") || assemblyName.Name.EndsWith(".resources"))
                {
                    return null;
                }

                // CodeBase is a URI, so its path is unescaped before use, turning %20 back into
                // spaces.
                var path = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path;
                // ReSharper disable PossibleNullReferenceException
                // The possible null reference is handled in the catch block.
                // ReSharper disable AssignNullToNotNullAttribute
                return
                    Assembly.LoadFrom(string.Format(CultureInfo.InvariantCulture, "{0}.dll",
                                                    Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(path)), assemblyName.Name)));
                // ReSharper restore AssignNullToNotNullAttribute
                // ReSharper restore PossibleNullReferenceException
            }
            catch
            {
            }

            return null;
        }
    }
}
