/*
 * Locates at run time a class in a separate assembly that implements ISchedulerDataItemDiff,
 * closes its generic definition over T, TI and TA, and creates it. New drives the path:
 * CreateSchedulerDataItemDiffInstance asks SearchSchedulerDataItemDiffType for the type, which
 * loads the assembly from the folder beside this one and scans its types. The type found is kept
 * in m_ItemDiffType for later calls. Any failure along the way becomes a null result rather than
 * an exception.
 */
using System;
using System.IO;
using System.Reflection;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// This finds an ISchedulerDataItemDiff implementation in Mivotor.DataItemUtilities.dll at run
    /// time and builds it for T, TI and TA. When the assembly or a matching type is missing, New
    /// returns null.
    /// </summary>
    public sealed class SchedulerDataItemDiff<T, TI, TA> 
                         where T : IComparable<T>, IUniqueItem<TA>, new()
                         where TI : IComparable<TI>, IUniqueItem<TA>, new()
                         where TA : IComparable
    {
        
        #region Constants

        private const string DefaultTaskInterpreterAssembly = "Mivotor.DataItemUtilities.dll";

        #endregion

        #region Fields

        /// <summary>
        /// Cached generic type definition found by the search; it stays null when nothing matched,
        /// and the search then runs again on the next call.
        /// </summary>
        private Type m_ItemDiffType;

        #endregion

        #region Construction

        public SchedulerDataItemDiff()
        {}

        #endregion

        #region Interface - ISchedulerDataItemDiff

        /// <summary>
        /// There is one instance per closed generic combination, since static fields belong to each
        /// constructed type, so each combination also keeps its own m_ItemDiffType cache.
        /// </summary>
        private static readonly SchedulerDataItemDiff<T, TI, TA> Instance = new SchedulerDataItemDiff<T, TI, TA>();

        public static SchedulerDataItemDiff<T, TI, TA> GetInstance()
        {
            return Instance;
        }

        internal ISchedulerDataItemDiff<T, TI, TA> New()
        {
            // An empty argument array makes Activator call the public parameterless constructor.
            var paramObjects = new object[] {};
            return CreateSchedulerDataItemDiffInstance(typeof (ISchedulerDataItemDiff<T, TI, TA>), paramObjects);
        }

        #endregion

        #region Private Members

        private ISchedulerDataItemDiff<T, TI, TA> CreateSchedulerDataItemDiffInstance(Type taskInterpreterType, object[] paramObjects)
        {
            ISchedulerDataItemDiff<T, TI, TA> obj = null;

            try
            {
                if (m_ItemDiffType == null)
                    m_ItemDiffType = SearchSchedulerDataItemDiffType(taskInterpreterType);
                if (m_ItemDiffType != null)
                {
                    var typeArgs = new Type[] { typeof(T), typeof(TI), typeof(TA) };
                    // MakeGenericType expects the found type to be a generic definition with three
                    // parameters; a non-generic or differently shaped type throws, ends in the
                    // catch and gives null.
                    var constructorType = m_ItemDiffType.MakeGenericType(typeArgs);
                    obj = Activator.CreateInstance(constructorType, paramObjects) as ISchedulerDataItemDiff<T, TI, TA>;
                    // An implementation that marks itself with INotSupported is treated the same
                    // as finding none.
                    if (obj is INotSupported)
                        obj = null;
                }

            }
            catch (Exception)
            {
                /*
                 * 1. Mivotor.DataItemUtilities.dll is not loaded  / found NullReferenceException
                 * 2. T, TI, TA does not match the assembly type Mivotor.DataItemUtilities InvalidCastException
                 */
                obj = null;

            }

            return obj;
        }

        private static Type SearchSchedulerDataItemDiffType(Type interfaceType)
        {
            Type taskInterpreterType = null;

            Assembly taskInterpreterAssembly = LoadDefaultSchedulerDataItemDiffAssembly();
            if (taskInterpreterAssembly != null)
            {
                Type[] typeList = taskInterpreterAssembly.GetTypes();
                // Matching compares the simple interface name and the full name of the interface's
                // assembly, not the whole generic type, so any type implementing
                // ISchedulerDataItemDiff`3 from that same assembly version matches, whatever its
                // type arguments; the first such type in GetTypes order wins.
                var idTypeInterpreterFullName = interfaceType.Assembly.FullName;
                var idInterpreterName = interfaceType.Name;
                foreach (Type item in typeList)
                {
                    var find = false;
                    foreach (Type itfItem in item.GetInterfaces())
                    {
                        if (String.Equals(itfItem.Name, idInterpreterName)
                            && String.Equals(itfItem.Assembly.FullName, idTypeInterpreterFullName))
                        {
                            find = true;
                            break;
                        }

                    }
                    if (find)
                    {
                        taskInterpreterType = item;
                        break;
                    }
                }
            }

            return taskInterpreterType;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Load default scheduler task string interpreter implementation. Search in the same folder of caller.
        /// </summary>
        private static Assembly LoadDefaultSchedulerDataItemDiffAssembly()
        {
            try
            {
                // The calling method is SearchSchedulerDataItemDiffType in this class, so the
                // search folder is the one holding this class's assembly; CodeBase is a URI and is
                // turned into a local path for FileInfo.
                Assembly caller = Assembly.GetCallingAssembly();
                var uri = new Uri(caller.CodeBase);
                var fileInfo = new FileInfo(uri.LocalPath);
                var parentDirInfo = fileInfo.Directory;
                DirectoryInfo assemblyPath = parentDirInfo;

                // The constant serves as an exact file-name pattern, so at most one file is
                // expected, and the first one is loaded.
                FileInfo[] files = assemblyPath.GetFiles(DefaultTaskInterpreterAssembly);
                if (files.Length > 0)
                {
                    var assembly = Assembly.LoadFrom(files[0].FullName);
                    return assembly;
                }

                return null;
            }
            //catch windows 8.1 exception to get code base directory
            catch (IndexOutOfRangeException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            // For windows 8 which doesn't support get codebase information from Assembly.
            catch
            {
                return null;
            }
        }

        #endregion

    }

}
