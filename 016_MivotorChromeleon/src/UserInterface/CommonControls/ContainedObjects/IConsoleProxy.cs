/*
 * Contract through which controls ask the console whether actions are allowed on data items,
 * refresh items by URI directly or in the background, show property dialogs, check whether a
 * sequence is read-only, and open the studio for a channel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
   public interface IConsoleProxy
   {
      CanPerformResult CanPerform(IEnumerable<IDataItem> dataItems, DataItemAction action);
      CanPerformResult CanPerform(IDataItem dataItem, DataItemAction action);
      void Refresh(System.Uri dataItemUri, bool resetCache = true);
      void BeginRefresh(Uri dataItemUri, bool resetCache = true);
      DialogResult ShowItemProperties(IDataItem item, Control owner, params object[] args);
      bool IsSequenceReadOnly(ISequence sequence);
      void OpenStudio(Uri dataItemUri, string channelName);
   }
}
