using Mivotor.Chromeleon.Data;
using Mivotor.Common;
using Mivotor.Common.Controls.ProgressControls;
using System;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
  /// <summary>
  /// A utility class for caching the raw MS data feature from a Chromeleon <see cref="IInjection"/> in a temporary location.
  /// <para>Can be used for processing operations on the data such as converting to .mzml.</para>
  /// </summary>
  public static class MSRawFileCache
  {
    /// <summary>
    /// Returns true if the Chromeleon <param name="injection"/> has a raw MS data feature cached.
    /// </summary>
    public static bool IsRawFileCached(this IInjection injection)
    {
      if (injection == null)
      {
        throw new ArgumentNullException("injection");
      }

      // Only the first MS raw item of the injection is considered; with none, nothing is treated
      // as cached.
      var msRawItem = injection.MSRawItems.FirstOrDefault();
      if (msRawItem != null)
      {
        string rawFilePath = GetCachedFilePath(injection, ".raw");
        return File.Exists(rawFilePath);
      }
      return false;
    }

    /// <summary>
    /// Extracts the <see cref="IMSRawItem"/> from the Chromeleon injection if possible, caches it in the local cache folder, if it's not already cached,
    /// and returns the path to it on success.
    /// </summary>
    /// <param name="showProgress">Turns on the progress bar in the dialog for exporting the raw item to file</param>
    public static string GetCachedRawFile(this IInjection injection, bool showProgress = false)
    {
      if (injection == null)
      {
        throw new ArgumentNullException("injection");
      }

      var msRawItem = injection.MSRawItems.FirstOrDefault();
      if (msRawItem != null)
      {
        string rawFilePath = GetCachedFilePath(injection, ".raw");
        // Writes only when the file is missing. An existing .raw file is reused as is, since a
        // finished file only appears after the temp file has been renamed.
        if (!File.Exists(rawFilePath) && !WriteRawItemToFile(msRawItem, rawFilePath, showProgress))
        {
          // an error occured in writing the raw file.
          return String.Empty;
        }
        return rawFilePath;
      }
      return String.Empty;
    }

    internal static bool WriteRawItemToFile(IMSRawItem rawItem, string filePath, bool showProgress)
    {
      // Writes to a .tmp sibling first, so a cancelled or interrupted export never leaves a
      // partial .raw file that IsRawFileCached would accept.
      string tempFile = Path.ChangeExtension(filePath, ".tmp");
      using (var stream = File.Open(tempFile, FileMode.Create))
      using (var writer = new BinaryWriter(stream))
      {
        if (showProgress)
        {
          if (!WriteBinaryDataWithProgress(rawItem.Url, writer, rawItem.Parent.Name))
          {
            // user cancelled...
            if (File.Exists(tempFile))
            {
              File.Delete(tempFile);
            }
            return false;
          }
        }
        else
        {
          // write streaming binary data.
          rawItem.WriteBinaryDataTo(writer);
        }
      }
      // success - rename it.
      File.Move(tempFile, filePath);
      return true;
    }

    /// <summary>
    /// Writes the source <see cref="ISerializableBinaryData"/> to <param name="writer"/> and displays the dialog box to monitor the progress.
    /// </summary>
    private static bool WriteBinaryDataWithProgress(Uri rawItemUri, BinaryWriter writer, string name)
    {
      using (var progressDialog = new WindowsProgressDialog(true))
      {
        progressDialog.Title = Properties.Resources.RawFileCacheTitle;
        progressDialog.Line1 = name;
        progressDialog.Show(System.Windows.Forms.Form.ActiveForm);

        long totalSize = 0;
        Action sourceReadAction = () =>
        {
          try
          {
            // Gives the worker thread a fresh item cache, and the finally block disposes it, so
            // the load happens on this thread rather than through the caller's cached item.
            ItemCache.Current = new ItemCache();
            var rawItem = ItemCache.GetItem<IMSRawItem>(rawItemUri);
            totalSize = rawItem.GetRawDataStatistic().TotalBytes;
            rawItem.WriteBinaryDataTo(writer);
          }
          catch (ObjectDisposedException)
          {
            // user cancelled, suppress this
          }
          finally
          {
            if (ItemCache.Current != null)
            {
              ItemCache.Current.Dispose();
              ItemCache.Current = null;
            }
          }
        };

        // Copy data in separate task - we want to keep the cancel button responsive.
        using (var rawDataTask = Task.Run(sourceReadAction))
        {
          // Polls every 100 ms, keeping the dialog responsive while the copy runs on the pool
          // thread.
          while (!rawDataTask.Wait(100))
          {
            if (progressDialog.HasUserCancelled)
            {
              // close the writer - the task will be stuck until it respects a ObjectDisposed exception...
              writer.Close();
            }
            else if (totalSize > 0)
            {
              long progress = writer.BaseStream.Position;
              progressDialog.Line2 = GetProgressText(progress, totalSize);

              // This value tends to be very slightly off - so set it if we complete.
              int percentComplete = (int)((double)progress / totalSize * 100);
              progressDialog.UpdateProgress(percentComplete, 100);
            }
          }
        }

        // Cancellation is checked again after the loop, because the task can finish in the same
        // interval in which the user cancels.
        if (progressDialog.HasUserCancelled)
        {
          // the code will leave the task as is - it is stuck and can't be cancelled...
          return false;
        }

        // don't allow the user to cancel in the window anymore - just the tiny bit of clean up stuff left.
        progressDialog.CanCancel = false;

        long totalProgress = writer.BaseStream.Position;
        progressDialog.Line2 = GetProgressText(totalProgress, totalSize);
        progressDialog.UpdateProgress(100, 100);
      }

      return true;
    }

    /// <summary>
    /// Returns the local path of a cached <param name="extension"/> file for a Chromeleon <see cref="IInjection"/>.
    /// </summary>
    public static string GetCachedFilePath(this IInjection injection, string extension)
    {
      // Layout is CommonApplicationData\Mivotor\Chromeleon\Cache\Data\[parent id]\[injection
      // id]\[injection id][extension], with ids in 32-digit "N" form and no hyphens.
      string localCacheFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Chromeleon", "Cache", "Data");

      // Cache raw file directly in sequence folder.
      // Note that in a standalone Chromeleon Console, Imported Data, the injection will have no parent.
      if (injection.Parent != null)
      {
        localCacheFolderPath = Path.Combine(localCacheFolderPath, injection.Parent.Id.ToString("N"));
      }
      localCacheFolderPath = Path.Combine(localCacheFolderPath, injection.Id.ToString("N"));

      // Creating the folder here lets callers write straight to the returned path; this lookup
      // therefore has a side effect even when it is only checking the cache.
      if (!Directory.Exists(localCacheFolderPath))
      {
        Directory.CreateDirectory(localCacheFolderPath);
      }
      string rawFilePath = Path.Combine(localCacheFolderPath, Path.ChangeExtension(injection.Id.ToString("N"), extension));
      return rawFilePath;
    }

    /// <summary>
    /// Formats the progress in Megabytes to display as text.
    /// </summary>
    private static string GetProgressText(long position, long totalSize)
    {
      return string.Format(CultureInfo.CurrentCulture, "{0:N0} MB / {1:N0} MB", ToMegabytes(position), ToMegabytes(totalSize));
    }

    /// <summary>
    /// Convert a byte value to megabytes using 1024 as a byte to kilobyte conversion.
    /// </summary>
    private static int ToMegabytes(long size)
    {
      // Truncates toward zero. Example: 1,572,864 bytes gives 1 MB, and anything under 1,048,576
      // bytes shows as 0.
      return (int)(size / 1024.0 / 1024.0);
    }
  }
}
