/*
 * Sends a printable data presentation object to output in one of three ways: through a printer
 * dialog, as an on-screen preview, or straight to the printer. Each method builds a print document
 * from the object's headers, orientation and job name, lets the object fill it through Prepare,
 * and closes the document in every case. Missing privileges are reported through their own
 * handler, and each method returns whether output happened.
 */
using System;
using System.IO;
using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
  public class DataPresentationObjectPrintEngine : IDataPresentationObjectPrintEngine
  {
    /// <summary>
    /// Print and QuickPrint share this one engine instance.
    /// </summary>
    private PrintEngine m_PrintEngine = new PrintEngine();

    /// <summary>
    /// Returns false if the user cancels the dialog, Prepare returns false, or an exception is
    /// caught and reported.
    /// </summary>
    public bool Print(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
    {
      IPrintDocument doc = null;
      bool printed = false;

      try
      {
        doc = PrintDocumentFactory.Instance.CreatePrintDocument(presentationObject.LeftHeader, presentationObject.RightHeader, presentationObject.PageOrientation, presentationObject.PrintJobName, new PrintDataContext(context));
       
        using (System.Windows.Forms.PrintDialog d = new System.Windows.Forms.PrintDialog())
        {
          // The dialog starts from the document's own settings, and the user's choice is copied
          // back only after OK.
          d.PrinterSettings = doc.PrinterSettings;
          if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          {
            doc.PrinterSettings = d.PrinterSettings;

            // When Prepare returns false, nothing is printed and no error is reported.
            if (presentationObject.Prepare(doc))
            {
              m_PrintEngine.Print(doc);
              printed = true;
            }
          }
        }
      }
      catch (Mivotor.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
      {
        MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      }
      catch (Exception ex)
      {
        // Print catches every exception type here, so no error reaches the caller.
        ChromeleonExceptionHandler.ReportError(ex);  
      }
      finally
      {
        // The document is null only if creating it threw.
        if (doc != null)
        {
          doc.Close();
        }
      }
      return printed;
    }

    public bool PrintPreview(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
    {
      IPrintDocument doc = null;
      bool printed = false;

      try
      {
        doc = PrintDocumentFactory.Instance.CreatePrintDocument(presentationObject.LeftHeader, presentationObject.RightHeader, presentationObject.PageOrientation, presentationObject.PrintJobName, new PrintDataContext(context));
       
        if (presentationObject.Prepare(doc))
        {
          using (PrintPreviewForm previewForm = new PrintPreviewForm(doc))
          {
            previewForm.ShowDialog();
            // This is set once the preview window closes, whatever the user did inside it.
            printed = true;
          }
        }
      }
      catch (Mivotor.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
      {
        MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      }
      catch (FileNotFoundException ex)
      {
        ChromeleonExceptionHandler.ReportError(ex);
      }
      finally
      {
        if (doc != null)
        {
          doc.Close();
        }
      }
      return printed;
    }

    /// <summary>
    /// Uses the document's default printer settings without a dialog. Only privilege and
    /// file-not-found errors are caught; other exceptions propagate after the document is closed.
    /// </summary>
    public bool QuickPrint(IPrintableDataPresentationObject presentationObject, IDataPresentationContext context)
    {
      IPrintDocument doc = null;
      bool printed = false;

      try
      {
        doc = PrintDocumentFactory.Instance.CreatePrintDocument(presentationObject.LeftHeader, presentationObject.RightHeader, presentationObject.PageOrientation, presentationObject.PrintJobName, new PrintDataContext(context));       
        
        if (presentationObject.Prepare(doc))
        {
          m_PrintEngine.Print(doc);
          printed = true;
        }
      }
      catch (Mivotor.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
      {
        MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      }
      catch (FileNotFoundException ex)
      {
        ChromeleonExceptionHandler.ReportError(ex);
      }
      finally
      {
        if (doc != null)
        {
          doc.Close();
        }
      }
      return printed;
    }
  }
}
