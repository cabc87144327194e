using System;
using System.Collections.Generic;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.Utilities.ImportService;

namespace Brimerel.DataImport.Utilities.Common.Extensions
{
  /// <summary>
  /// Running an import task: its plug-in imports its files into its destination, inside a cache
  /// transaction unless the plug-in opens its own (<see cref="IImportPlugin.RequiresTransactionWrapper"/>);
  /// once the transaction has ended the plug-in's post-import step runs for each item.
  /// </summary>
  public static class ImportTaskExtensions
  {
    public static List<ImportPluginResult> Run(this ImportTask task)
    {
      IImportPluginInfo pluginInfo = task.Plugin;
      if (pluginInfo == null || pluginInfo.Instance == null)
        throw new InvalidOperationException(string.Format("The import plug-in {0} of the task {1} is not installed.", task.PluginId, task.Name));

      IImportPlugin plugin = pluginInfo.Instance;
      plugin.TransactionComment = task.Name;
      List<ImportPluginResult> results;
      if (plugin.RequiresTransactionWrapper)
      {
        using (var scope = new CacheTransactionScope())
        {
          TransactionHelper.SetTransactionComment(Transaction.Current, plugin.TransactionComment);
          results = plugin.Import(task.Files, task.Destination, task.Name, task.MethodFolder, task.EWorkflowType, task.EWorkflowTags);
          scope.Complete();
        }
      }
      else
      {
        results = plugin.Import(task.Files, task.Destination, task.Name, task.MethodFolder, task.EWorkflowType, task.EWorkflowTags);
      }

      results = results ?? new List<ImportPluginResult>();
      foreach (ImportPluginResult result in results)
        plugin.PostImport(result.Location);
      return results;
    }
  }
}
