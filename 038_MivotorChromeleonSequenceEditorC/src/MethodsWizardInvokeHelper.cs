/*
 * Routes a create-method menu command to either the instrument method wizard or the processing
 * method creation wizard. Each path asks the console for the selected parent item that can hold
 * that kind of method. It passes the selected instrument as the default only when the console is
 * in the Instrument category. The wizard is shown only if the user holds the matching privilege. A
 * created processing method is opened in a frame, and when it is not shown in the studio the
 * console navigates to its nearest navigable parent.
 */
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.InstrumentMethodEditor;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
  internal static class MethodsWizardInvokeHelper
  {
    #region Invoking the Instrument and Processing Method Wizards
    /// <summary>
    /// The name is compared with localized resource strings, so any other name, including null,
    /// does nothing.
    /// </summary>
    public static void CreateMethod(string methodName, IWin32Window owner, IConsoleEnvironment consoleEnvironment)
    {
      if (methodName == Resources.CreateProcessingMethod)
      {
        CreateProcessingMethod(owner, consoleEnvironment);
      }
      else if (methodName == Resources.CreateInstrumentMethod)
      {
        CreateInstrumentMethod(owner, consoleEnvironment);
      }
    }

    private static void CreateInstrumentMethod(IWin32Window owner, IConsoleEnvironment consoleEnvironment)
    {
      var parentItem = ConsoleHelper.GetSelectedParentItem(consoleEnvironment, typeof(IInstrumentMethod));
      if (parentItem != null)
      {
        IInstrumentMethod instrumentMethod;
        // When the console is in any category other than Instrument, the wizard gets no default
        // instrument.
        TryInvokeInstrumentMethodWizard(owner, consoleEnvironment.SelectedCategory == ConsoleCategory.Instrument ? consoleEnvironment.SelectedInstrument : null, parentItem != null ? parentItem.Url : null, out instrumentMethod);
      }
    }
    private static bool TryInvokeInstrumentMethodWizard(IWin32Window owner, IInstrument defaultInstrument, System.Uri defaultLocation, out IInstrumentMethod instrumentMethod)
    {
      instrumentMethod = null;
      // Without the privilege no wizard is shown, instrumentMethod stays null and the method
      // returns false.
      if (ContainedObjectsHelper.HasUserPrivilege("CreateInstrumentMethod"))
      {
        using (var wizardForm = new InstrumentMethodWizardForm())
        {
          wizardForm.WizardControl.Options.FinishOptions = InstrumentMethodWizardFinishOptions.Both;
          wizardForm.WizardControl.PreferredLocation = defaultLocation;
          // Only an OK result takes the wizard's data item; a cancelled wizard leaves the result
          // null.
          if (wizardForm.ShowWizard(owner, defaultInstrument) == DialogResult.OK)
          {
            instrumentMethod = wizardForm.WizardControl.DataItem;
          }
        }
      }
      return instrumentMethod != null;
    }

    private static void CreateProcessingMethod(IWin32Window owner, IConsoleEnvironment consoleEnvironment)
    {
      var parentItem = ConsoleHelper.GetSelectedParentItem(consoleEnvironment, typeof(IProcessingMethod));
      if (parentItem != null)
      {
        IProcessingMethod processingMethod;
        var selectedInstrument = consoleEnvironment.SelectedCategory == ConsoleCategory.Instrument ? consoleEnvironment.SelectedInstrument : null;
        // Because of short-circuiting, ShowInStudio runs only after a method was created, and
        // navigation happens only when ShowInStudio did not open and activate a frame.
        if (TryInvokeProcessingMethodWizard(owner, selectedInstrument, parentItem, out processingMethod) && !ShowInStudio(processingMethod))
        {
          var browsableParentItem = ConsoleHelper.FindNavigableParentItem(processingMethod);
          if (browsableParentItem != null)
          {
            consoleEnvironment.NavigateToItem(browsableParentItem.Url);
          }
        }
      }
    }

    private static bool TryInvokeProcessingMethodWizard(IWin32Window owner, IInstrument defaultInstrument, IParentItem parentItem, out IProcessingMethod processingMethod)
    {
      // These argument checks throw before any privilege check or dialog, so a bad parent item
      // fails even for users who cannot create methods.
      if (parentItem == null)
      {
        throw new System.ArgumentNullException("parentItem");
      }
      if (!DataItem.IsParentOfType(parentItem.GetType(), typeof(IProcessingMethod)))
      {
        throw new System.ArgumentOutOfRangeException("parentItem");
      }

      processingMethod = null;
      if (ContainedObjectsHelper.HasUserPrivilege("CreateProcessingMethod"))
      {
        var targetInstrumentUri = defaultInstrument != null ? defaultInstrument.ApplicationUri : null;
        using (var wizardForm = new ProcessingMethodCreationWizardForm(parentItem, targetInstrumentUri, true))
        {
          if (wizardForm.ShowDialog(owner) == DialogResult.OK)
          {
            // The method is created from the wizard's context inside a transaction; if this yields
            // null, no frame is opened and false is returned.
            processingMethod = wizardForm.Context.CreateOrReplaceProcessingMethodUsingTransaction();
          }
        }
      }

      if (processingMethod != null)
      {
        // The new method is opened in a frame here, before the caller's ShowInStudio check, which
        // may open a further frame for the same item.
        var frame = FrameManager.OpenProcessingMethod(processingMethod);
        if (frame != null)
        {
          frame.ActivateFrame();
        }
      }
      return processingMethod != null;
    }

    private static bool ShowInStudio(IDataItem dataItem)
    {
      if (dataItem != null)
      {
        // Only an item with no data source, or whose data source is a controller vault, is opened
        // in a frame, and true is returned only when a frame was obtained and activated.
        if (dataItem.DataSource == null || dataItem.DataSource.IsControllerVault)
        {
          var frame = FrameManager.OpenFrame(dataItem);
          if (frame != null)
          {
            frame.ActivateFrame();
            return true;
          }
        }
      }
      return false;
    }
    #endregion
  }
}
