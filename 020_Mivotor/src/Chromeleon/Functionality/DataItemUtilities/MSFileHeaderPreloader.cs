/*
 * Loads MS file headers for raw items in the background. The public method picks the MSRawItem
 * instances that have a FileId and whose file header data is not loaded yet. A Task.Run worker
 * then fetches each header through the raw file client of the first item's data source. Each
 * result is handed to the caller's synchronizeInvoker, which runs UpdateMSRawItemFileHeader and
 * can return false to stop the loop. The worker sets its own ItemCache as ItemCache.Current for
 * its whole run and clears it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    internal static class MSFileHeaderPreloader
    {
        public static void PreloadFileHeaders(IEnumerable<Mivotor.Chromeleon.Data.IMSRawItem> rawItems, Func<Action, bool> synchronizeInvoker)
        {
            if (rawItems == null)
                throw new ArgumentNullException("rawItems");

            // Materialises the sequence once, because it is read again later by the background
            // task.
            IList<Mivotor.Chromeleon.Data.IMSRawItem> msRawItems = rawItems as IList<Mivotor.Chromeleon.Data.IMSRawItem> ?? rawItems.ToList();

            // Keyed by item Url; ToDictionary throws if two selected items share a Url. Items
            // without a FileId are left out.
            Dictionary<Uri, FileIdentification> preloadingFileInfo = msRawItems.OfType<MSRawItem>()
                .Where(item => !String.IsNullOrEmpty(item.FileId) && (!item.DataLoaded || !item.Data.MetadataWrapper.FileDataLoaded))
                .ToDictionary(
                    item => item.Url,
                    item => new FileIdentification(
                        item.DataSource.Name,
                        item.FileId,
                        item.RawFileHash,
                        FileIdentification.FileTypeEx.XRaw));

            // With nothing to load, no task is started. Otherwise the started task is not kept, so
            // this call returns before any header is fetched.
            if (preloadingFileInfo.Any())
            {
                Action action = () => PreloadFileHeaders(msRawItems.First().DataSource.Url, preloadingFileInfo, synchronizeInvoker);
                Task.Run(action);
            }
        }

        private static void PreloadFileHeaders(Uri dataVaultUri, Dictionary<Uri, FileIdentification> preloadingFileInfo, Func<Action, bool> synchronizeInvoker)
        {
            using (ItemCache _cache = new ItemCache())
            {
                ItemCache.Current = _cache;

                try
                {
                    using (new RawFileOperationScope())
                    {
                        DataSource dataSource;
                        // If the data source is not in the cache, or its connection adapter is not
                        // a DbConnectionAdapter, the worker ends without loading anything.
                        if (ItemCache.TryGetItem(dataVaultUri, out dataSource))
                        {
                            DbConnectionAdapter connectionAdapter = dataSource.ConnectionAdapter as DbConnectionAdapter;
                            if (connectionAdapter != null)
                            {
                                IRawFileClient rawFileClient = connectionAdapter.RawFileServerClient;
                                foreach (var fileInfo in preloadingFileInfo)
                                {
                                    MSFileInformationResult result = rawFileClient.GetMSFileInformation(fileInfo.Value, false);
                                    MSFileHeader fileHeaderWrapper = MSConvertHelper.ConvertOutput(result.MSDeviceInformation, result.SampleInformation);

                                    KeyValuePair<Uri, MSFileHeader> info = new KeyValuePair<Uri, MSFileHeader>(fileInfo.Key, fileHeaderWrapper);

                                    if (!synchronizeInvoker(() => UpdateMSRawItemFileHeader(info)))
                                    {
                                        // abort, if calling thread returned 'false', i.e. it is probably terminating
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ItemCache.Current = null;
                }
            }
        }

        private static void UpdateMSRawItemFileHeader(KeyValuePair<Uri, MSFileHeader> fileHeaderInfo)
        {
            MSRawItem msRawItem;

            // Does nothing unless an ItemCache.Current is set at the moment the invoker runs this
            // action.
            if (ItemCache.Current != null)
            {
                if (ItemCache.TryGetItem(fileHeaderInfo.Key, out msRawItem))
                {
                    // Checked again because the item may have been loaded between the selection in
                    // the public method and this callback.
                    if (!msRawItem.DataLoaded || !msRawItem.Data.MetadataWrapper.FileDataLoaded)
                    {
                        msRawItem.Data.MetadataWrapper.LoadFileData(fileHeaderInfo.Value);
                    }
                }
            }
        }
    }
}
