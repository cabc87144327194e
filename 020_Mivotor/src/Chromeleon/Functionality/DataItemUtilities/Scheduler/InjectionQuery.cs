namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    using System;
    using System.IO;
    using System.Reflection;

    using Mivotor.Chromeleon.Common.Scheduler;

    /// <summary>
    /// The injection query factory class.
    /// </summary>
    internal static class InjectionQuery
    {
        /// <summary>
        /// The assembly is searched by file name in the folder of the assembly that calls the
        /// loader.
        /// </summary>
        private const string DefaultInjectionQueryAssembly = "Mivotor.InjectionQuery.dll";

        #region Public Methods and Operators

        /// <summary>
        /// Creates an injection query instance from the default injection query assembly.
        /// </summary>
        /// <returns>The injection query instance, or null if none is available.</returns>
        public static IInjectionQuery New()
        {
            var objects = new object[0];

            return CreateInjectionQuery(typeof(IInjectionQuery), objects);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Instantiates a new injection query according the specified interface type implemented.
        /// </summary>
        /// <param name="interfaceType">The interface type.</param>
        /// <param name="objects">The parameters for the instance.</param>
        /// <returns>
        /// The specified injection query object.
        /// </returns>
        private static IInjectionQuery CreateInjectionQuery(Type interfaceType, object[] objects)
        {
            IInjectionQuery injectionQuery = null;

            try
            {
                Type type = SearchConcretType(interfaceType);
                if (type != null)
                {
                    // An implementation that marks itself as not supported counts as unavailable,
                    // the same as a missing one.
                    injectionQuery = Activator.CreateInstance(type, objects) as IInjectionQuery;

                    if (injectionQuery is INotSupported)
                    {
                        injectionQuery = null;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure to load or create the implementation yields null instead of an
                // exception.
                injectionQuery = null;
            }
            return injectionQuery;
        }

        /// <summary>
        /// Searchs the type that implement the specified interface type.
        /// </summary>
        /// <param name="interfaceType">Interface type.</param>
        /// <returns>Type that implements the specified interface.</returns>
        private static Type SearchConcretType(Type interfaceType)
        {
            Type type = null;

            Assembly assembly = LoadDefaultTypeAssembly();
            if (assembly != null)
            {
                Type[] types = assembly.GetTypes();
                string fullName = interfaceType.Assembly.FullName;
                string name = interfaceType.Name;
                bool implementsInterface;
                foreach (Type candidateType in types)
                {
                    implementsInterface = false;

                    foreach (Type implementedInterface in candidateType.GetInterfaces())
                    {
                        // Types are compared by interface name and assembly name instead of by
                        // Type identity, because an assembly loaded with LoadFrom can resolve the
                        // same interface under a different load context, where identity checks
                        // fail.
                        if (string.Equals(implementedInterface.Name, name) && string.Equals(implementedInterface.Assembly.FullName, fullName))
                        {
                            implementsInterface = true;
                            break;
                        }
                    }

                    if (implementsInterface)
                    {
                        // The first matching type in the assembly's order is taken, even when
                        // several match.
                        type = candidateType;
                        break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Loads the default type assembly.
        /// </summary>
        /// <returns>Default type assembly.</returns>
        private static Assembly LoadDefaultTypeAssembly()
        {
            try
            {
                // GetCallingAssembly returns the assembly whose method called this one, which here
                // is this same assembly, since the call comes from a method of this class.
                Assembly executingAssembly = Assembly.GetCallingAssembly();
                var uri = new Uri(executingAssembly.CodeBase);
                var fileInfo = new FileInfo(uri.LocalPath);
                DirectoryInfo directory = fileInfo.Directory;
                FileInfo[] files = directory.GetFiles(DefaultInjectionQueryAssembly);

                // save to use an assembly.
                if (files.Length > 0)
                {
                    Assembly assembly = Assembly.LoadFrom(files[0].FullName);
                    return assembly;
                }

                return null;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
