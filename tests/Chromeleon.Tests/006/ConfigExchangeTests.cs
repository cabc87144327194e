/*
 * Runs the config send/receive wrapper against a host struct whose two native function pointers
 * call back into this instance. SendReceive records the request and writes the canned reply.
 * Report records any reported exception text. Each test sets m_Reply and m_Answer before Exchange,
 * then reads m_Received or m_Reported after it.
 */
using System;
using System.Runtime.InteropServices;
using Mivotor.Chromeleon.DDK;
using Xunit;

namespace Mivotor.Chromeleon.DDK.Tests
{
  /// <summary>The configuration dialog's send/receive through the native configuration host.</summary>
  public unsafe class ConfigExchangeTests
  {
    private string m_Received;
    private string m_Reply;
    private bool m_Answer = true;
    private string m_Reported;

    /// <summary>
    /// The buffer arrives holding the request as a null-terminated UTF-16 string. The reply
    /// overwrites it in place: m_Reply.Length + 1 chars, so the terminator is copied too. Returning
    /// m_Answer as false makes the wrapper leave its output unchanged.
    /// </summary>
    private bool SendReceive(IntPtr buffer, int bufferChars)
    {
      m_Received = Marshal.PtrToStringUni(buffer);
      if (m_Reply != null)
        Marshal.Copy((m_Reply + "\0").ToCharArray(), 0, buffer, m_Reply.Length + 1);
      return m_Answer;
    }

    private void Report(string message)
    {
      m_Reported = message;
    }

    private string Exchange(string input, string output)
    {
      // The delegates are held in locals so that GC.KeepAlive below can keep them alive until the
      // native calls finish. A function pointer taken from a delegate does not itself keep that
      // delegate from being collected.
      CmDDKCfgHost.SendReceiveFunc send = SendReceive;
      CmDDKCfgHost.ReportExceptionFunc report = Report;
      var host = new CmDDKCfgHost
      {
        SendReceive = Marshal.GetFunctionPointerForDelegate(send),
        ReportException = Marshal.GetFunctionPointerForDelegate(report),
      };
      // host is a stack local, so &host stays valid only while this method runs.
      var exchange = new MConfigSendReceiveImpl(&host, null, "user", false);
      exchange.SendReceive(input, ref output);
      GC.KeepAlive(send);
      GC.KeepAlive(report);
      return output;
    }

    [Fact]
    public void RequestGoesToTheHostAndItsReplyComesBack()
    {
      m_Reply = "A1;B2;";
      Assert.Equal("A1;B2;", Exchange("GetA2Ds", "old"));
      Assert.Equal("GetA2Ds", m_Received);
    }

    [Fact]
    public void WhenTheHostFailsTheOutputKeepsItsValue()
    {
      m_Reply = "ignored";
      m_Answer = false;
      Assert.Equal("old", Exchange("GetA2Ds", "old"));
    }

    [Fact]
    public void RequestsOf32000CharsAreRefusedAndReportedToTheHost()
    {
      // 31999 chars is accepted and echoed back. 32000 throws ArgumentException, and the text it
      // reports to the host names inputString.
      Assert.Equal(new string('x', 31999), Exchange(new string('x', 31999), "old"));
      Assert.Null(m_Reported);

      Assert.Throws<ArgumentException>(() => Exchange(new string('x', 32000), "old"));
      Assert.Contains("inputString", m_Reported);
    }
  }
}
