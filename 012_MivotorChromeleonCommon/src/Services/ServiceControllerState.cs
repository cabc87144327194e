/*
 * Stores service controller state in settable auto-properties; both flags start false and Message
 * starts null.
 */
namespace Mivotor.Chromeleon.Common.Services
{
  public class ServiceControllerState : IServiceControllerState
  {
    public ServiceControllerState()
    {
    }

    public bool IsInProgress
    {
      get; set;
    }

    public bool ServiceControllerAccessDenied
    {
      get; set;
    }

    public string Message { get; set; }
  }
}
