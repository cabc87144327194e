using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
  /// <summary>What every plug-in is given by its host: the device symbol it serves and the method.</summary>
  public interface IPlugInBase
  {
    ISymbol Symbol { get; }
    IBaseMethod BaseMethod { get; }
  }

  public interface IEditorPlugIn : IPlugInBase
  {
    IDeviceModelCollection DeviceModels { get; }
  }

  /// <summary>A method editor plug-in: the host creates it and calls Initialize once.</summary>
  public interface IInitEditorPlugIn
  {
    void Initialize(IEditorPlugIn plugIn);
  }

  /// <summary>A page control the host initializes once it is placed on a page.</summary>
  public interface IInitPage
  {
    void Initialize(IPage page, IEditMethod editMethod);
  }

  public interface IDeviceModelCollection
  {
    IDeviceModel Add(ISymbol symbol, DeviceIcon icon);
  }

  /// <summary>A device of the method: its pages in the wizard and in the editor views.</summary>
  public interface IDeviceModel
  {
    IEditorComponent Component { get; }
    IWizardPageCollection WizardPages { get; }
    IEditorDeviceViewCollection EditorDeviceViews { get; }

    /// <summary>The devices the user selects for the method (e.g. an injector).</summary>
    IList<Components.SelectableDevice> Devices { get; }

    IPage CreatePage(Control control, string title, ISymbol symbol);
  }

  public interface IWizardPageCollection
  {
    void Add(IPage page, WizardPageOrder order);
  }

  public interface IEditorDeviceViewCollection
  {
    IEditorDeviceView Add(EditorViewOrder order);
  }

  public interface IEditorDeviceView
  {
    IList<IPage> Pages { get; }
  }

  public interface IPage
  {
    string Title { get; }
    Control Control { get; }
    IEditorComponent Component { get; }
    bool Enabled { get; set; }
  }

  /// <summary>The part of the method a device model or page edits, with the editor's events.</summary>
  public interface IEditorComponent
  {
    ISymbol Symbol { get; }
    IEditMethod EditMethod { get; }
    bool Enabled { get; set; }

    event EventHandler<PageEnterArgs> PageEnterEvent;
    event EventHandler<PageLeaveArgs> PageLeaveEvent;
    event EventHandler<PageValidationArgs> PageValidationEvent;
    event EventHandler WizardFinishEvent;
    event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
    event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;
  }

  public enum DeviceIcon
  {
    Generic,
    Pump,
    Sampler,
    Detector,
    FractionCollector
  }

  public enum WizardPageOrder
  {
    General,
    Settings,
    Advanced
  }

  public enum EditorViewOrder
  {
    General,
    Advanced
  }

  public class PageEnterArgs : EventArgs
  {
  }

  public class PageLeaveArgs : EventArgs
  {
  }

  public class SessionEventArgs : EventArgs
  {
  }

  public class DeviceSelectionChangeArgs : EventArgs
  {
  }

  /// <summary>Page validation: a handler that finds a fault calls Fail; the page is then not left.</summary>
  public class PageValidationArgs : EventArgs
  {
    public bool Failed { get; private set; }
    public string Message { get; private set; }
    public Control Control { get; private set; }

    public void Fail(string message, Control control)
    {
      Failed = true;
      Message = message;
      Control = control;
    }
  }
}
