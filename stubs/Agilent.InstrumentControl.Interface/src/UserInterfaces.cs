// Stands in for the instrument vendor's control framework interfaces of its user interface parts (status
// view, configuration editor): only the members the panel controls call. The simulated framework's
// StatusUI and SoftConfigUI implement them.
using System;

namespace Agilent.InstrumentControl.Interface
{
  public delegate void DirtyEventHandler(object sender, EventArgs e);

  /// <summary>Passes a request to the driver and returns its answer.</summary>
  public interface IICSendReceiveService
  {
    string SendReceive(string request);
  }
  /// <summary>Runs a direct control command on the instrument and returns its answer.</summary>
  public interface IICDirectControlService
  {
    string DoDirectControl(string command);
  }

  public interface IICDataServiceConsumer { void SetDataService(IICDataService dataService); }
  public interface IICDirectControlServiceConsumer { void SetDirectControlService(IICDirectControlService directControlService); }
  /// <summary>Ends the initialization once the services are set.</summary>
  public interface IICInit { void EndInit(); }
  public interface IICConfigHandling { string Configuration { get; set; } }
  public interface IICStatusHandling { string Status { get; set; } }
  /// <summary>Tells when the user has changed the data the view shows.</summary>
  public interface IICUIDataHandling { event DirtyEventHandler DirtyEvent; }
}
