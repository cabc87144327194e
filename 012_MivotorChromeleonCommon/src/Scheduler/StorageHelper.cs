/*
 * Saves scheduler lists as zip archives of per-item XML files and reads them back into priority
 * queues. A write builds a staging folder named after the list type, saves one XML file per
 * persistent item, copies the current archive to a backup, rebuilds the archive from the staging
 * folder and then removes the staging files. A read opens the archive, or its backup if the
 * archive is missing, and deserializes each entry into a queue chosen by the list type. All files
 * sit under a versioned folder that GetRoot finds or creates, and most errors are logged rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public static class StorageHelper
    {
        /// <summary>
        /// Appended to the full archive name, so the backup of Definitions.sclx becomes
        /// Definitions.sclx.bak, which is the same name ReadFromZipFile falls back to through
        /// SchedulerListBackupZipFileEnding.
        /// </summary>
        private const string SchedulerBackupFileEnding  = ".bak";
        private const string SchedulerListBackupZipFileEnding = ".sclx.bak";
        private const string SchedulerListZipFileEnding = ".sclx";
        /// <summary>
        /// Root element names used to write and read the XML documents; the writer and the reader
        /// must use the same name for each list type.
        /// </summary>
        private const string TaskInstanceItem = "TaskInstance";
        private const string TaskItem = "Task";

        #region public methods

        /// <summary>
        /// Returns the storage root. In unit tests it adds a folder named UnitTest_ followed by the
        /// process id, so test processes running at the same time do not share files; an existing
        /// folder of that name is reused.
        /// </summary>
        public static DirectoryInfo GetDirectoryInfoRoot(bool isUnitTest)
        {
            var found = GetRoot(isUnitTest);
            if (isUnitTest)
            {
                var unitTestFolder = string.Format("UnitTest_{0}", Process.GetCurrentProcess().Id);
                var unitTestDirs = found.GetDirectories(unitTestFolder);
                found = unitTestDirs.Length == 0 ? found.CreateSubdirectory(unitTestFolder) : unitTestDirs[0];
            }
            Console.WriteLine(found.FullName);
            return found;
        }

        /// <summary>
        /// Returns null when loadParams is null, when neither the archive nor its backup exists, or
        /// when the list type is not one that InitResultObject handles. If an error occurs after
        /// the queue was created, it is logged and the queue is returned holding whatever entries
        /// were read before the failure.
        /// </summary>
        internal static object ReadFromZipFile(ILoadParams loadParams, DirectoryInfo directoryInfoRoot)
        {
            if (loadParams == null)
            {
                return null;
            }
            object restoredEntries = null;

            var fullFileName = string.Empty;
            FileInfo fileInfo;
            try
            {
                // The archive name is the root folder, then the list type's enum name, then .sclx,
                // for example <root>\InstanceInfos.sclx.
                fullFileName = string.Format(@"{0}{1}{2}{3}",
                    directoryInfoRoot.FullName, Path.DirectorySeparatorChar, loadParams.TaskEngineList.ToString(),
                    SchedulerListZipFileEnding);
                fileInfo = new FileInfo(fullFileName);
                if (!fileInfo.Exists)
                {
                    fullFileName = string.Format(@"{0}{1}{2}{3}",
                        directoryInfoRoot.FullName, Path.DirectorySeparatorChar, loadParams.TaskEngineList.ToString(),
                        SchedulerListBackupZipFileEnding);
                    fileInfo = new FileInfo(fullFileName);
                    if (!fileInfo.Exists)
                    {
                        return null;
                    }
                }

                // If ParamObjects[0] has the wrong type, the InvalidCastException is caught by the
                // general handler below and the result stays null.
                restoredEntries = InitResultObject(loadParams);
                using (var zip = new ZipArchive(File.OpenRead(fullFileName)))
                {
                    // Each entry must hold one complete XML document describing one item; items
                    // are enqueued in the order of the entries.
                    foreach (var entry in zip.Entries)
                    {
                        using (var stream = entry.Open())
                        {
                            if (stream == null)
                            {
                                // The general handler below catches this exception, so the read
                                // ends with a logged error instead of passing the exception on.
                                throw new Exception(string.Format(@"Could not retrieve {0} from {1}.", entry.Name, fullFileName));
                            }
                            using (var reader = XmlReader.Create(stream))
                            {
                                var doc = new XmlDocument();
                                doc.Load(reader);
                                AddToResultObject(loadParams, doc, restoredEntries);
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (XmlException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred reading the archive file " + fullFileName + Environment.NewLine, ex));
            }
            catch (Exception ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred reading the archive file " + fullFileName + Environment.NewLine, ex));
            }
            return restoredEntries;
        }

        /// <summary>
        /// Writes one list synchronously; the listed exceptions are only logged and never reach the
        /// caller. Nothing happens when writeParams or its ObjectToStore is null, so no archive is
        /// touched in that case.
        /// </summary>
        internal static void WriteToZipFile(IStoreParams writeParams, DirectoryInfo directoryInfoRoot)
        {
            if (writeParams == null || writeParams.ObjectToStore == null) { return; }
            try
            {
                // CreateSubdirectory returns the folder if it already exists, so a staging folder
                // left over from an earlier run is reused.
                var tempDirectory = directoryInfoRoot.CreateSubdirectory(writeParams.TaskEngineList.ToString());
                CreateXmlFiles(writeParams, tempDirectory);
                // The backup is taken after the XML files exist but before the archive is
                // replaced, so the previous archive survives as .sclx.bak even if the zip step
                // fails.
                CreateBackupFile(string.Format(@"{0}{1}{2}{3}",
                    directoryInfoRoot.FullName, Path.DirectorySeparatorChar, writeParams.TaskEngineList.ToString(),
                    SchedulerListZipFileEnding));
                CreateZipFile(tempDirectory.FullName, string.Format(@"{0}{1}{2}{3}",
                    directoryInfoRoot.FullName, Path.DirectorySeparatorChar, writeParams.TaskEngineList.ToString(),
                    SchedulerListZipFileEnding));
                // The staging folder must be emptied first, because Delete without the recursive
                // flag fails on a folder that still holds files.
                foreach (var file in tempDirectory.GetFiles())
                {
                    file.Delete();
                }
                tempDirectory.Delete();
            }
            catch (C5.CollectionModifiedException ex)
            {
                // Raised by the C5 collections when the stored collection changes while
                // CreateXmlFiles is enumerating it; the write for this list is abandoned.
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database."+Environment.NewLine , ex));
            }
            catch (ArgumentNullException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (ArgumentException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (UnauthorizedAccessException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (DirectoryNotFoundException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (PathTooLongException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (IOException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (System.Security.SecurityException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
            catch (NotSupportedException ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while writing to database." + Environment.NewLine, ex));
            }
        }

        #endregion

        #region private methods
        
        /// <summary>
        /// Deserializes one XML document into a new Task or TaskInstanceInfo and enqueues it.
        /// Because of the type checks, a result of the wrong queue type, or a null result from an
        /// unknown list type, is silently ignored.
        /// </summary>
        private static void AddToResultObject(ILoadParams loadParams, XmlDocument doc, object result)
        {
            switch (loadParams.TaskEngineList)
            {
                case (TaskEngineListTypes.Definitions):
                    if (result is UniqueItemPriorityQueue<Task, string>)
                    {
                        var reader = new CmDataReader(doc, new[] {typeof (Task)});
                        object item = new Task();
                        // Fills the instance created just above; the element name must match the
                        // TaskItem name that CreateXmlFiles writes.
                        reader.Source.ReadObject(TaskItem,item );
                        var queueToReturn = (UniqueItemPriorityQueue<Task, string>)result;
                        queueToReturn.Enqueue((Task)item);
                    }
                    break;
                case (TaskEngineListTypes.InstanceInfos):
                    if (result is UniqueItemPriorityQueue<TaskInstanceInfo, string>)
                    {
                        var reader = new CmDataReader(doc, new[] {typeof (TaskInstanceInfo)});                        
                        object item = new TaskInstanceInfo();
                        reader.Source.ReadObject(TaskInstanceItem, item);
                        var queueToReturn = (UniqueItemPriorityQueue<TaskInstanceInfo, string>)result;
                        queueToReturn.Enqueue((TaskInstanceInfo)item);
                    }
                    break;
                default:
                    //nothing to do
                    break;
            }
        }

        /// <summary>
        /// Copies with overwrite, so only the most recent earlier archive is kept. A missing source
        /// file is skipped, and a failure is logged so the write can go on.
        /// </summary>
        private static void CreateBackupFile(string fileNameToBackup)
        {
            try
            {
                var fileInfoToBackup = new FileInfo(fileNameToBackup);
                if (fileInfoToBackup.Exists)
                {
                    fileInfoToBackup.CopyTo(fileNameToBackup + SchedulerBackupFileEnding, true);
                }
            }
            catch (Exception ex)
            {
                StorageLogHelper.LogError(new Exception(@"Error occurred while creating backup file." + Environment.NewLine, ex));
            }
        }

        /// <summary>
        /// Writes one XML file for each item whose StorePersistent is true, named after the item's
        /// Identifier. If ObjectToStore is not an enumerable of the type that matches the list
        /// type, or the list type matches neither case, no files are written and the following zip
        /// step produces an archive with no entries.
        /// </summary>
        private static void CreateXmlFiles(IStoreParams writeParams, FileSystemInfo tempDirectory)
        {
            switch (writeParams.TaskEngineList)
            {
                case (TaskEngineListTypes.Definitions):                    
                    var tasks = writeParams.ObjectToStore as IEnumerable<Task>;
                    if (tasks != null)
                    {                       
                        IEnumerable<Task> enumerable = tasks;
                        var writer = new CmDataWriter();
                        // Filtering happens here, so items whose StorePersistent is false never
                        // reach the archive and are not restored by ReadFromZipFile.
                        foreach (var item in enumerable.Where(item => item.StorePersistent))
                        {
                            writer.Target.WriteObject(TaskItem, item);
                            SaveToXmlFile(writer, item.Identifier, tempDirectory);
                        }
                    }
                    break;
                case (TaskEngineListTypes.InstanceInfos):
                    var instances = writeParams.ObjectToStore as IEnumerable<TaskInstanceInfo>;
                    if (instances != null)
                    {
                        IEnumerable<TaskInstanceInfo> enumerable = instances;
                        var writer = new CmDataWriter();
                        foreach (var item in enumerable.Where(item=>item.StorePersistent))
                        {
                            writer.Target.WriteObject(TaskInstanceItem, item);
                            SaveToXmlFile(writer, item.Identifier, tempDirectory);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The existing archive is deleted first because ZipFile.CreateFromDirectory throws if the
        /// destination already exists. Passing false leaves out the base folder, so each entry is
        /// named just &lt;Identifier&gt;.xml.
        /// </summary>
        private static void CreateZipFile(string directoryPath, string zipFileName)
        {
            try
            {
                var zipFileInfo = new FileInfo(zipFileName);
                if (zipFileInfo.Exists)
                {
                    zipFileInfo.Delete();
                }
                ZipFile.CreateFromDirectory(directoryPath, zipFileName, CompressionLevel.Optimal, false);
            }
            catch (Exception ex)
            {
                // If creation fails after the delete, no .sclx file is left and the next read
                // falls back to the backup.
                StorageLogHelper.LogError(new Exception(@"Error occurred while creating compressed archive file."+Environment.NewLine , ex));                
            }
        }
        
        /// <summary>
        /// Finds or creates
        /// &lt;base&gt;\&lt;first&gt;\&lt;second&gt;\Scheduler\&lt;Major&gt;\&lt;Minor&gt;. The two
        /// segments come from ApplicationFolders.RelativeProductDataFolder and the version numbers
        /// from ProductInfo. The base is CommonApplicationData, or the assembly's own folder in
        /// unit tests.
        /// </summary>
        private static DirectoryInfo GetRoot(bool unitTest)
        {
            var version = ProductInfo.Version;
            DirectoryInfo rootDir;
            if (unitTest)
            {
                //use the assembly's location
                var s = Assembly.GetAssembly(typeof (StorageHelper)).Location;
                var dir = Path.GetDirectoryName(s);
                if (!string.IsNullOrEmpty(dir))
                {
                    rootDir = new DirectoryInfo(dir);
                }
                else
                {
                    rootDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                }
            }
            else
            {
                rootDir = new DirectoryInfo((Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)));
            }
            var fullName = ApplicationFolders.RelativeProductDataFolder;
            // Splits on backslash and uses only the first two segments; a value with fewer than
            // two segments makes split[1] throw IndexOutOfRangeException.
            var split = fullName.Split('\\');
            var chromeleon = split[0];
            var specialProduct = split[1];

            // Each level below is looked up in turn, and at the first missing level the rest of
            // the chain is created in one go. Example: with version 7.2 and an existing Scheduler
            // folder but no folder named 7, the folders 7 and then 2 are created and the 2 folder
            // is returned.
            var chromeleonDirs = rootDir.GetDirectories(chromeleon);
            if (chromeleonDirs.Length > 0)
            {
                //found the Chromeleon directory!
                var foundChromeleon = chromeleonDirs[0];

                var specialProductDirs = foundChromeleon.GetDirectories(specialProduct);
                if (specialProductDirs.Length <= 0)
                {
                    //no special product folder --> create!
                    return  foundChromeleon.
                        CreateSubdirectory(specialProduct).
                        CreateSubdirectory("Scheduler").
                        CreateSubdirectory(version.Major.ToString(CultureInfo.InvariantCulture)).
                        CreateSubdirectory(version.Minor.ToString(CultureInfo.InvariantCulture));                       
                }
                var specialProductDir = specialProductDirs[0];
                var schedulerDirs = specialProductDir.GetDirectories("Scheduler");
                if (schedulerDirs.Length <= 0)
                {
                    //no scheduler folder --> create!
                    return specialProductDir.
                        CreateSubdirectory("Scheduler").
                        CreateSubdirectory(version.Major.ToString(CultureInfo.InvariantCulture)).
                        CreateSubdirectory(version.Minor.ToString(CultureInfo.InvariantCulture));
                }
                var schedulerDir = schedulerDirs[0];
                var majorDirs = schedulerDir.GetDirectories(version.Major.ToString(CultureInfo.InvariantCulture));
                if (majorDirs.Length <= 0)
                {
                    //no majorDir folder --> create!
                    return schedulerDir.
                        CreateSubdirectory(version.Major.ToString(CultureInfo.InvariantCulture)).
                        CreateSubdirectory(version.Minor.ToString(CultureInfo.InvariantCulture));
                }
                var majorDir = majorDirs[0];
                var minorDirs = majorDir.GetDirectories(version.Minor.ToString(CultureInfo.InvariantCulture));
                if (minorDirs.Length <= 0)
                {
                    //no minor version folder --> create!
                    return majorDir.CreateSubdirectory(version.Minor.ToString(CultureInfo.InvariantCulture));
                }
                return minorDirs[0];
            }
            //no Chromeleon folder --> create!
            var foundC = rootDir.CreateSubdirectory(chromeleon);
            return foundC.
                CreateSubdirectory(specialProduct).
                CreateSubdirectory("Scheduler").
                CreateSubdirectory(version.Major.ToString(CultureInfo.InvariantCulture)).
                CreateSubdirectory(version.Minor.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// ParamObjects[0] must be the comparer for the matching item type, and it is passed to the
        /// queue's constructor. Any other list type returns null, which makes ReadFromZipFile
        /// return null.
        /// </summary>
        private static object InitResultObject(ILoadParams loadParams)
        {
            object result = null;
            switch (loadParams.TaskEngineList)
            {
                case (TaskEngineListTypes.Definitions):                    
                    result = new UniqueItemPriorityQueue<Task, string>((IComparer<Task>)loadParams.ParamObjects[0]);
                    break;
                case (TaskEngineListTypes.InstanceInfos):                    
                    result = new UniqueItemPriorityQueue<TaskInstanceInfo, string>((IComparer<TaskInstanceInfo>)loadParams.ParamObjects[0]);
                    break;
                default:
                    //nothing to do
                    break;
            }
            return result;
        }

        /// <summary>
        /// Saves the writer's current XML document as UTF-8 to
        /// &lt;tempDir&gt;\&lt;identifier&gt;.xml and overwrites any existing file, so when two
        /// items share an Identifier only the later one ends up in the archive.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static void SaveToXmlFile(CmDataWriter writer, string itemIdentifier, FileSystemInfo tempDir)
        {           
            var fileName = string.Format(@"{0}{1}{2}.xml", tempDir.FullName, Path.DirectorySeparatorChar, itemIdentifier);
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                writer.XmlDocument.Save(new StreamWriter(fs, Encoding.UTF8));
                fs.Close();
            }
        }

        #endregion
    }
}
