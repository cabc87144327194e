using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment
{
  // CR 33260: Exception thrown by a data presentation object when saving it (in place 
  // within another object) was canceled because there was a conflicting modification in 
  // the other saved object in the meantime.
  public class ConflictingModificationException : Exception
  {
    /// <summary>
    /// Each name is quoted after its type name; for an item named X this gives: TypeName "X". The
    /// parent's type name is passed a third time on its own.
    /// </summary>
    public ConflictingModificationException(IDataItem item, IDataItem newParent)
      : base(String.Format(Resources.ERR_CANNOT_SAVE_ITEM_CONFLICTING_MOD2,
        (item.GetItemTypeName() + " \"" + item.Name + "\""),
        (newParent.GetItemTypeName() + " \"" + newParent.Name + "\""),
        (newParent.GetItemTypeName())))
    { }

    public ConflictingModificationException(string message) : base(message) { }

    /// <summary>
    /// Any inner message goes on its own line after the main message. The report allows the user to
    /// ignore the error.
    /// </summary>
    public void ReportError()
    {
      string msg = this.Message;
      if (this.InnerException != null)
      {
        msg += "\r\n";
        msg += this.InnerException.Message;
      }

      ChromeleonExceptionHandler.ReportError(this, ErrorReportMode.AllowIgnoreErrors, msg);
    }
  }
}
