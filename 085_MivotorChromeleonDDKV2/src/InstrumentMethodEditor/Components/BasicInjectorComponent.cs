using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
  /// <summary>A device the user selects for a method or leaves out (device selection in the wizard).</summary>
  public class SelectableDevice
  {
    public SelectableDevice(ISymbol symbol)
    {
      Symbol = symbol;
    }

    public ISymbol Symbol { get; private set; }
    public bool Selected { get; private set; }

    public event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;

    /// <summary>Applies the user's selection and tells the plug-in.</summary>
    public void ApplySelection(bool selected)
    {
      Selected = selected;
      OnApplyDeviceSelection?.Invoke(this, new DeviceSelectionChangeArgs());
    }
  }

  /// <summary>
  /// The injector of a method: a device the user selects; when selected, finishing the wizard puts the
  /// injector's Inject command first in the run.
  /// </summary>
  public class BasicInjectorComponent
  {
    public BasicInjectorComponent(IDeviceModel deviceModel, ISymbol injector, string injectRule)
    {
      InjectorDevice = new SelectableDevice(injector);
      deviceModel.Devices.Add(InjectorDevice);
      IEditorComponent component = deviceModel.Component;
      component.WizardFinishEvent += (sender, e) =>
      {
        var inject = injector.Child("Inject") as ICommand;
        if (!InjectorDevice.Selected || inject == null)
          return;
        ITimeStep run = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Run, true);
        if (!run.SymbolSteps.Any(step => step.Symbol.Path == inject.Path))
          run.SymbolSteps.Insert(0, component.EditMethod.CreateStep(inject, component));
      };
    }

    public SelectableDevice InjectorDevice { get; private set; }
  }
}
