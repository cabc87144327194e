// Stands in for the instrument vendor's common driver library (Agilent.ICF.Common): the providers through
// which a host hands its send/receive channel and its direct control path to the framework's views.
using System;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Common
{
  public class SendReceiveProvider : IICSendReceiveService
  {
    private readonly Func<string, string> m_SendReceive;

    public SendReceiveProvider(Func<string, string> sendReceive)
    {
      m_SendReceive = sendReceive;
    }

    public string SendReceive(string request)
    {
      return m_SendReceive(request);
    }
  }

  public class DirectControlServiceProvider : IICDirectControlService
  {
    private readonly Func<string, string> m_Execute;

    public DirectControlServiceProvider(Func<string, string> execute)
    {
      m_Execute = execute;
    }

    public string DoDirectControl(string command)
    {
      return m_Execute(command);
    }
  }
}
