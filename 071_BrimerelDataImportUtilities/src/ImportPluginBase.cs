using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.Utilities
{
    /// <summary>
    /// Base class for an Import Plugin which also implements the interface IImportPlugin.
    /// </summary>
    public abstract class ImportPluginBase : IImportPlugin
    {
        /// <summary>
        /// Constructor of the ImportPluginBase implementation
        /// </summary>
        protected ImportPluginBase()
        {
        }

        /// <summary>
        /// Import a list of sample files into a series of Chromeleon items.
        /// </summary>
        /// <param name="files">a list of files to import</param>
        /// <param name="destinationParent">the parent folder into which to import the sequence</param>
        /// <param name="preferredName">The name to use for the sequence that results from the import. There is no guarantee this name will be used.</param>
        /// <param name="methodFolder">The folder to use(if the default folder is not to be used) if the plugin supports plugin specific folder handling</param>
        /// <param name="eWorkflowType">Optional eWorkflow Workflow Type</param>
        /// <param name="eWorkflowTags">comma separate string of tags to assign to procedure</param>
        /// <returns>The location of the imported items</returns>
        public List<ImportPluginResult> Import(IEnumerable<FileInfo> files, Uri destinationParent, string preferredName, string methodFolder, string eWorkflowType, string eWorkflowTags)
        {
            // The destination chain is created before importing so the plugin and the name checks
            // have a real parent to work with.
            var parent = ImportHelper.GetOrCreateParent(destinationParent);
            // GetOrCreateParent returns null when the cached item at that URL is not a parent
            // item.
            if (parent == null)
                throw new NullReferenceException(Resources.ImportPluginBase_InvalidSequenceDestinationError);

            // This is stored before the plugin's Import runs, so an override can read MethodFolder
            // during the import.
            MethodFolder = methodFolder;

            List<ImportPluginResult> importedItems = null;

            // Multi-item plugins name and place their own items. None of the renaming below
            // applies to them, and their result list is returned as is.
            if (SupportsMultiDataItemImport)
            {
                importedItems = Import(files, parent);
            }
            else
            {
                bool requiresLock;
                var item = Import(files, parent, out requiresLock);
                var seq = item as ISequence;
                if (seq != null)
                {
                    // When the host provides the transaction wrapper, the rename already runs
                    // inside that wrapper's scope.
                    if (RequiresTransactionWrapper)
                    {
                        CheckName(seq, preferredName, Resources.ImportPluginBase_DefaultSequenceName,
                            ItemTypeId.Sequence, parent);

                        if (seq.Parent == null)
                            seq.Parent = parent;
                    }
                    else
                    {
                        // Plugins that manage their own load calls need a scope opened here for
                        // the rename and parenting. IsServer is set only around that scope. An
                        // exception inside it leaves IsServer set, because there is no finally
                        // block.
                        ItemCache.IsServer = true;
                        using (CacheTransactionScope tx = new CacheTransactionScope())
                        {
                            CheckName(seq, preferredName, Resources.ImportPluginBase_DefaultSequenceName,
                                ItemTypeId.Sequence, parent);

                            if (seq.Parent == null)
                                seq.Parent = parent;

                            // Without Complete, disposing the scope would not commit the rename
                            // and parent change.
                            tx.Complete();
                        }
                        ItemCache.IsServer = false;
                    }
                }

                var proc = item as IProcedure;
                if (proc != null)
                {
                    // this specific "is-a" condition should not be an issue.  If we end up
                    // with a plugin in the future that can't return an IProcedure (say a native chromeleon
                    // procedure importer which only returns nodes), we'll need to do another cast and pass
                    // along the base ItemTypeId
                    CheckName(proc, preferredName, Resources.ImportPluginBase_DefaultProcedureName,
                               ItemTypeId.Procedure, parent);

                    // Procedures are attached to the parent's DataSource rather than to the folder
                    // itself, unlike the other item types.
                    if (proc.Parent == null)
                        proc.Parent = parent.DataSource;

                    if (!String.IsNullOrEmpty(eWorkflowType))
                    {
                        var validationInfo = new FormatInfo(false);
                        // The workflow type is parsed with FormatInfo(false). The result of the
                        // parse is not checked here.
                        proc.Type.Parse(eWorkflowType, validationInfo);
                    }

                    if (!String.IsNullOrEmpty(eWorkflowTags))
                    {
                        // Tags are split on commas with no trimming, so " b" keeps its leading
                        // space, and an empty entry is passed to AddTag as an empty string.
                        var splitTags = eWorkflowTags.Split(',');
                        foreach (var tag in splitTags)
                        {
                            proc.AddTag(tag);
                        }
                    }
                }

                var spectraLibrary = item as ISpectraLibrary;
                if (spectraLibrary != null)
                {
                    // A spectra library without a preferred name falls back to the default
                    // sequence name, not to a library name of its own.
                    var validName = preferredName ?? Resources.ImportPluginBase_DefaultSequenceName;
                    var sanitisedName = DataItemArgumentTester.SanitiseItemName(validName, ItemTypeId.SpectraLibrary, Resources.ImportPluginBase_NameSeparator);
                    var generatedName = ImportHelper.GetValidName(ItemTypeId.SpectraLibrary, parent, sanitisedName);
                    // Any difference between the requested and final name is reported as an
                    // auto-rename. This includes changes made by sanitising alone.
                    if (validName != generatedName)
                    {
                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.AutoRename(validName, generatedName));
                    }
                    spectraLibrary.Name = generatedName;

                    if (spectraLibrary.Parent == null)
                        spectraLibrary.Parent = parent;
                }

                var method = item as IProcessingMethod;
                if (method != null)
                {
                    // A processing method also falls back to the default sequence name when no
                    // preferred name is given.
                    var validName = preferredName ?? Resources.ImportPluginBase_DefaultSequenceName;
                    var sanitisedName = DataItemArgumentTester.SanitiseItemName(validName, ItemTypeId.ProcessingMethod, Resources.ImportPluginBase_NameSeparator);
                    var generatedName = ImportHelper.GetValidName(ItemTypeId.ProcessingMethod, parent, sanitisedName);
                    if (validName != generatedName)
                    {
                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.AutoRename(validName, generatedName));
                    }
                    method.Name = generatedName;

                    if (method.Parent == null)
                        method.Parent = parent;
                }

                // A null item from the plugin leaves importedItems null, so callers must handle a
                // null return.
                if (item != null)
                    importedItems = new List<ImportPluginResult> { new ImportPluginResult(item.Url, requiresLock) };
            }

            return importedItems;
        }

        /// <summary>
        /// This sanitises the preferred or default name, makes it unique under the parent, reports
        /// any change, and then assigns it.
        /// </summary>
        private void CheckName(IDataItem dataItem, string preferredName, string defaultName, ItemTypeId typeId, IParentItem parent)
        {
            string validName = preferredName ?? defaultName;
            string sanitisedName = DataItemArgumentTester.SanitiseItemName(validName, typeId, Resources.ImportPluginBase_NameSeparator);
            string generatedName = ImportHelper.GetValidName(typeId, parent, sanitisedName);
            if (validName != generatedName)
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.AutoRename(validName, generatedName));
            }
            dataItem.Name = generatedName;
        }

        /// <summary>
        /// Sets a comment on an imported item
        /// </summary>
        /// <param name="result">The location of the imported item</param>
        /// <param name="comment">Comment to apply</param>
        public virtual void SetComment(Uri result, string comment)
        {
            // An item can satisfy more than one of these casts, and each matching interface gets
            // the comment.
            var item = ItemCache.GetItem(result);
            var seq = item as ISequence;
            if (seq != null)
                seq.Title = comment;
            var proc = item as IProcedure;
            if (proc != null)
                proc.Description = comment;
            var specLib = item as ISpectraLibrary;
            if (specLib != null)
                specLib.Title = comment;
        }

        /// <summary>
        /// Code to run after an importwhich is inside any required transaction scope.
        /// So if this plugin requires a transaction scope then this function will
        /// be called after that scope has ended.
        /// </summary>
        public virtual void PostImport(Uri uri)
        {
        }

        /// <summary>
        /// A list of all files that need to be imported with the given plugin. Depending on 
        /// the flags the plugin sets, the plugin may receive more than one file per
        /// call to Import
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            // By default each file becomes its own import call with a null group key.
            return ImportHelper.GetAsIndividualFiles(allFiles);
        }

        /// <summary>
        /// Import a list of files for plugins that support neither multiple data items per import,
        /// nor multiple files per import
        /// </summary>
        /// <param name="files">The files to import.</param>
        /// <param name="parent">The parent folder to import the file(s) into.</param>
        /// <param name="requiresLock">Whether or not this import will spend a lot of time outside of any transaction scope.</param>
        protected virtual IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Import a list of files for plugins that support multiple data items per import
        /// </summary>
        /// <param name="files">a file to import</param>
        /// <param name="parent">the parent folder into which to import the sequence or procedure</param>
        protected virtual List<ImportPluginResult> Import(IEnumerable<FileInfo> files, IParentItem parent)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the date and time associated with an input file.
        /// </summary>
        public virtual DateTime GetDateTime(FileInfo file)
        {
            // Returning MaxValue means files keep path order when sorted by date, unless a plugin
            // overrides this.
            return DateTime.MaxValue;
        }

        /// <summary>
        /// allows a plugin to (optionally) flesh out the sequence with
        /// additional information
        /// </summary>
        /// <param name="file">the file from which to pull the sample name</param>
        /// <param name="sampleName">The sample name for a given file.</param>
        /// <param name="samplePosition">The position of the sample.</param>
        /// <param name="sampleType">The type of the sample.</param>
        public virtual void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition, out string sampleType)
        {
            sampleName = null;
            samplePosition = null;
            sampleType = null;
        }

        /// <summary>
        /// By default files will be loaded as separate sequences one at a time, but
        /// if this flag is set, the host will group all of the files into folders and pass
        /// them all to the plugin for processing at once.
        /// </summary>
        /// <value>true if the plugin supports grouping.</value>
        public virtual bool SupportsGrouping
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// If this flag is set on a plugin it implies that the plugin takes all of the files it is given and create multiple ISequences, possibly in different
        /// folders. It also implies that DefaultRootFolderPath will return a specific path
        /// </summary>
        public virtual bool SupportsMultiDataItemImport
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This flag means that the plugin is capable of loading multiple files into a single sequence
        /// The details of  how this happens are up to the plugin
        /// </summary>
        public virtual bool SupportsMultiFileImport
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// a flag to determine if a plugin supports plugin specific folder handling
        /// </summary>
        public virtual bool SupportsPluginSpecificFolderHandling
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Requires a transaction wrapper when calling Import (true is default).  False should be specified when
        /// plugins need to make their own internal calls to BeginLoad/EndLoad
        /// </summary>
        public virtual bool RequiresTransactionWrapper
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The list of attributes to be imported. The usage is so for an import
        /// plugin which returns NO attributes for a given file directly in a call to Import, but expects the user to
        /// supply values from the UI. This list of ordered strings will be at sequence run-time substituted in the strings on the
        /// GUI 
        /// </summary>
        public virtual List<string> AttributeStrings
        {
            get
            {
                // A new list is created on each get, so callers may modify it without affecting
                // the plugin.
                return new List<string> { "SequenceName" };
            }
        }

        #region IImportPlugin Members

        /// <summary>
        /// Comment to be applied when transaction scope is closed
        /// </summary>
        public string TransactionComment { get; set; }

        /// <summary>
        /// Plugin specific folder handling if a plugin needs extra parent paths beyond that done by default. 
        /// This function is called if the plugin supports PluginSpecificFolderHandling
        /// </summary>
        /// <returns>The task or sequence of tasks to accomplish for import.</returns>
        public virtual List<ImportTask> PluginSpecificFolderHandling(IList<FolderNodeInfo> folderNodeInfos, IImportPluginInfo plugin)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The method folder for this plugin import, if applicable
        /// </summary>
        public virtual string MethodFolder { get; set; }

        #endregion IImportPlugin Members
    }
}
