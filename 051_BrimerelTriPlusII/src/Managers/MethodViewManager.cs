/*
 * Coordinates a method document's editor, execution and virtual-instrument managers behind New,
 * Open, Save and QuerySave commands. The constructor creates the three managers and links them to
 * each other. The caller then sets the public settings fields and calls Initialize, which copies
 * those settings into the instrument and editor managers and initializes instrument, editor and
 * execution in that order. The file commands show dialogs and message boxes, track the current
 * path in FileName, and leave the document content to MethodEditorManager. Each command logs any
 * exception and returns false instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.DataObjects;
using System.ServiceModel;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Managers
{
   public class MethodViewManager
   {
      #region Fields
      /// <summary>
      /// Settings read only by Initialize; changing them afterwards does not reach the child
      /// managers unless Initialize runs again.
      /// </summary>
      public AppEnvironment AppEnvironment = new AppEnvironment();
      public bool IsDirectAccessServer = true;
      public bool IsUseNetService = true;
      public string ServerName = "localhost";
      /// <summary>
      /// Path of the current document; empty means unnamed, which makes Save prompt for a path and
      /// log the save as 'New'.
      /// </summary>
      public string FileName = "";

      public MethodExecutionManager ExecutionManager;
      public MethodEditorManager MethodEditorManager;
      public VirtualInstrumentManager VirtualInstrumentManager;

      public TriPlusIIConfigurationData ConfigurationData;
      public ITriPlusIIVirtualInstrument VirInstService;

      /// <summary>
      /// Guards SubscribeEvent and UnsubscribeEvent so that repeated calls log and toggle only
      /// once.
      /// </summary>
      private bool isSubscribed = false;

      #endregion

      #region Construction/Destruction
      /// <summary>
      /// Shared references are set here, before Initialize, so every manager sees the same
      /// VirtualInstrumentManager and editor instances.
      /// </summary>
      public MethodViewManager()
      {
         ExecutionManager = new MethodExecutionManager();
         MethodEditorManager = new MethodEditorManager();
         VirtualInstrumentManager = new VirtualInstrumentManager();

         ExecutionManager.methodEditorManager = MethodEditorManager;
         ExecutionManager.VirtualInstrumentManager = VirtualInstrumentManager;
         MethodEditorManager.VirtualInstrumentManager = VirtualInstrumentManager;
      }

      /// <summary>
      /// Runs UnsubscribeEvent, which logs only if the subscribed flag is still set.
      /// </summary>
      ~MethodViewManager()
      {
         UnsubscribeEvent();
      }
      #endregion

      #region Methods
      /// <summary>
      /// Instrument settings are pushed before its Initialize, and the editor is initialized after
      /// the instrument because the editor holds a reference to it.
      /// </summary>
      public void Initialize()
      {
         VirtualInstrumentManager.AppEnvironment = AppEnvironment;
         VirtualInstrumentManager.IsDirectAccessServer = IsDirectAccessServer;
         VirtualInstrumentManager.VirInstService = VirInstService;
         VirtualInstrumentManager.IsUseNetService = IsUseNetService;
         VirtualInstrumentManager.ServerName = ServerName;
         VirtualInstrumentManager.Initialize();

         MethodEditorManager.AppEnvironment = AppEnvironment;
         MethodEditorManager.ConfigurationData = ConfigurationData;
         MethodEditorManager.Initialize();

         ExecutionManager.Intialize();

         SubscribeEvent();
      }

      #region Command Manager

      /// <summary>
      /// Returns true only when the editor writes the file; a refused save, a canceled dialog or an
      /// exception gives false.
      /// </summary>
      public bool Save(bool showDialog)
      {
         try
         {
            if (MethodEditorManager.CanBeSaved() == false)
            {
               return false;
            }

            // A read-only audit trail blocks the save with an error box, even when the method
            // could otherwise be saved.
            if (MethodEditorManager.AuditTrailID == eAuditTrailID.Audit_ReadOnly)
            {
               string errorMessage = ResourceUtility.GetString("Manager_UnableToSave");

               MessageBox.Show(errorMessage,
                   GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType),
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Error);
               return false;
            }

            var fileName = FileName;
            // The dialog appears for Save As or for an unnamed document and is prefilled with the
            // current path; canceling it aborts the save.
            if (showDialog == true || String.IsNullOrEmpty(FileName) == true)
            {
               SaveFileDialog saveFileDialog = new SaveFileDialog();

               //http://support.microsoft.com/kb/323736/en-us
               //sets the save dialog box C# filters 
               //  the filter has to be entered like below otherwise a wrong format exception is triggered
               saveFileDialog.Filter = "Autosampler Method files (*.asm)|*.asm|All files|*.*||";
               saveFileDialog.FilterIndex = 1;
               saveFileDialog.RestoreDirectory = true;
               saveFileDialog.AddExtension = true;
               saveFileDialog.CreatePrompt = true;
               saveFileDialog.DefaultExt = "asm";
               saveFileDialog.OverwritePrompt = true;
               saveFileDialog.FileName = FileName;

               if (saveFileDialog.ShowDialog() == DialogResult.OK)
               {
                  fileName = saveFileDialog.FileName;
               }
               else
               {
                  return false;
               }
            }

            //audit trail
            string actionName = "";
            string results = "";
            // Chooses the audit text from the state before saving. For example, FileName "" gives
            // 'New' command; FileName "a.asm" with showDialog gives 'Save As' naming "a.asm"; a
            // plain save of a named file passes empty strings.
            if (showDialog == true || String.IsNullOrEmpty(FileName) == true)
            {
               if (String.IsNullOrEmpty(FileName) == true)
               {
                  actionName = "'New' command";
                  results = "New method created";
               }
               else
               {
                  actionName = "'Save As' command";
                  results = "Save as from file name: '" + FileName + "'";
               }
            }

            if (MethodEditorManager.SaveWithAuditTrail(fileName, actionName, "", results) == true)
            {
               // FileName is replaced only after a successful save, so a failed write keeps the
               // previous path.
               FileName = fileName;
               return true;
            }
         }
         catch (System.Exception ex)
         {
            LogUtility.LogError(ex);
            return false;
         }

         return false;
      }

      /// <summary>
      /// Clears the path first, so the next Save of the new document prompts for a location.
      /// </summary>
      public bool New()
      {
         try
         {
            FileName = "";
            MethodEditorManager.New();
         }
         catch (System.Exception ex)
         {
            LogUtility.LogError(ex);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Returns true when there are no unsaved changes, when the user answers No, or when a Yes
      /// save succeeds. It returns false on Cancel, on a failed save, or when the editor reports
      /// the method cannot be saved.
      /// </summary>
      public bool QuerySave()
      {
         try
         {
            if (MethodEditorManager.CanBeSaved() == false)
            {
               return false;
            }

            if (MethodEditorManager.IsModified() == true)
            {
               DialogResult result = MessageBox.Show(ResourceUtility.GetString("Manager_ConfirmSave"),
                  GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType),
                  MessageBoxButtons.YesNoCancel,
                  MessageBoxIcon.Question);

               if (result == DialogResult.Yes)
               {
                  // Save(false) prompts for a path only when the document is unnamed.
                  if (Save(false) == false)
                  {
                     return false;
                  }
               }
               else if (result == DialogResult.Cancel)
               {
                  return false;
               }
            }
         }
         catch (System.Exception ex)
         {
            LogUtility.LogError(ex);
            return false;
         }

         return true;
      }

      /// <summary>
      /// When the editor reports a failed load, FileName is reset to empty, so a later Save treats
      /// the document as unnamed and prompts for a path.
      /// </summary>
      public bool Load(string fileName, bool isLoadTemplate, bool IsStandardTemplateOnly)
      {
         try
         {
            FileName = fileName;
            if (MethodEditorManager.Load(FileName, isLoadTemplate, IsStandardTemplateOnly) == false)
            {
               FileName = "";
            }
         }
         catch(System.Exception ex)
         {
            LogUtility.LogError(ex);
         }

         return true;
      }

      /// <summary>
      /// open a desired .asm method file
      /// </summary>
      /// <param name="fileName">filename</param>
      /// <param name="isLoadTemplate">is it a template, if it's a template, no ask for overwriting if the template exists already</param>
      /// <param name="IsStandardTemplateOnly">is it a standard template</param>
      /// <returns></returns>
      public bool Open(string fileName, bool isLoadTemplate, bool IsStandardTemplateOnly)
      {
         try
         {
            // Pending changes are settled first; only a true result from QuerySave leads to
            // loading.
            if (QuerySave() == true)
            {
               if (String.IsNullOrEmpty(fileName) == true)
               {
                  if (isLoadTemplate == true)
                  {
                     // With no file name, a template request goes straight to the editor's own
                     // template loading and skips the file dialog.
                     return MethodEditorManager.LoadMethodTemplate(true, IsStandardTemplateOnly);
                  }

                  OpenFileDialog openFileDialog = new OpenFileDialog();

                  //http://support.microsoft.com/kb/323736/en-us
                  //sets the open dialog box C# filters 
                  //  the filter has to be entered like below otherwise a wrong format exception is triggered
                  openFileDialog.Filter = "Autosampler Method files (*.asm)|*.asm|All files|*.*||";
                  openFileDialog.FilterIndex = 1;
                  openFileDialog.RestoreDirectory = true;
                  openFileDialog.AddExtension = true;
                  openFileDialog.DefaultExt = "asm";
                  openFileDialog.FileName = "";

                  if (openFileDialog.ShowDialog() == DialogResult.OK)
                  {
                     fileName = openFileDialog.FileName;
                  }
                  else
                  {
                     return false;
                  }
               }

               // A chosen or given path is always loaded as a plain method, with isLoadTemplate
               // passed as false.
               return Load(fileName, false, IsStandardTemplateOnly);
            }
         }
         catch(System.Exception ex)
         {
            LogUtility.LogError(ex);
            return false;
         }

         return true;
      }

      /// <summary>
      /// shows an error when the current method cannot be printed
      /// </summary>
      public void Print()
      {
         try
         {
            if (MethodEditorManager.CanBePrinted() == false)
            {
               MessageBox.Show(ResourceUtility.GetString("Manager_CannotPrintDocument"),
                  GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType),
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Error);
               return;
            }
         }
         catch(System.Exception ex)
         {
            LogUtility.LogError(ex);
         }
      }
      #endregion

      /// <summary>
      /// Records the subscription with the instrument and view IDs in the log; a second call while
      /// already subscribed does nothing.
      /// </summary>
      public void SubscribeEvent()
      {
         if (isSubscribed == true)
         {
            return;
         }

         LogUtility.LogMessage("MethodViewManager:SubscribeEvent - InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID);

         isSubscribed = true;
      }

      /// <summary>
      /// Mirrors SubscribeEvent: logs and clears the flag only when a subscription is recorded.
      /// </summary>
      public void UnsubscribeEvent()
      {
         if (isSubscribed == false)
         {
            return;
         }

         LogUtility.LogMessage("MethodViewManager:UnsubscribeEvent - InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID);

         isSubscribed = false;
      }
      #endregion
   }
}
