// Stands in for the GC's sequencer library: a queue that works off what happens during runs
// (status, broadcasts, method downloads, injections) one after the other on its own thread.
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.Analytical.WS7890.Client;
using GC7890Communication;
using GC7890Helper;
using Mivotor.Chromeleon.Symbols;

namespace GC7890Sequencer
{
  public delegate void EventPrepareMethod(PreflightData data);
  public delegate void DelayTerminationEventHandler(bool delay);
  public delegate void TerminationTimeoutEventHandler(int timeout);

  public enum InjectorType { ALS, GAS }

  /// <summary>A device that makes the injection of a run.</summary>
  public interface IInjector
  {
    InjectorType Type { get; }
    bool InjectCommandFound(CompareProgramEventHandlerArgs args);
  }

  /// <summary>One entry of the sequencer queue.</summary>
  public abstract class SequenceTransaction
  {
    internal abstract void Execute(Sequencer sequencer);
  }

  public class SequenceStatusTransaction : SequenceTransaction
  {
    public SequenceStatusTransaction(Transaction_HandleGCStatusRequest status) { }
    internal override void Execute(Sequencer sequencer) { }
  }

  public class SequenceBroadCastTransaction : SequenceTransaction
  {
    private readonly BroadcastEventArgs m_Args;
    public SequenceBroadCastTransaction(BroadcastEventArgs args) { m_Args = args; }
    internal override void Execute(Sequencer sequencer) { sequencer.OnBroadcast(m_Args.Broadcast); }
  }

  /// <summary>A program of a sequence about to run: the driver prepares and downloads its method.</summary>
  public class SequencePreflightTransaction : SequenceTransaction
  {
    private readonly PreflightData m_Data;
    public SequencePreflightTransaction(PreflightData data) { m_Data = data; }
    internal override void Execute(Sequencer sequencer) { sequencer.RaisePrepareMethod(m_Data); }
  }

  public class SequenceEmergencyCalledTransaction : SequencePreflightTransaction
  {
    public SequenceEmergencyCalledTransaction(PreflightData data) : base(data) { }
  }

  /// <summary>Starts the GC run (the injection has been made).</summary>
  public class SequenceInjectTransaction : SequenceTransaction
  {
    internal override void Execute(Sequencer sequencer)
    {
      sequencer.StartRun();
    }
  }

  /// <summary>Where the next sample comes from (the simulated GC takes no sample source).</summary>
  public class SequenceSampleDataTransaction : SequenceTransaction
  {
    public SequenceSampleDataTransaction(object sampleSource, int location) { }
    internal override void Execute(Sequencer sequencer) { }
  }

  public class SequenceMultiPositionValveTransaction : SequenceTransaction
  {
    public SequenceMultiPositionValveTransaction(uint position) { }
    internal override void Execute(Sequencer sequencer) { }
  }

  public class Sequencer
  {
    private readonly Queue<SequenceTransaction> m_Queue = new Queue<SequenceTransaction>();
    private readonly Thread m_Thread;
    private bool m_Running = true;

    public Sequencer(IDeviceManager deviceManager)
    {
      DeviceManager = deviceManager;
      m_Thread = new Thread(Work) { IsBackground = true, Name = "GC sequencer" };
      m_Thread.Start();
    }

    public IDeviceManager DeviceManager { get; private set; }

    public event EventPrepareMethod PrepareMethod;
    public event DelayTerminationEventHandler DelayTerminationEvent;
    public event TerminationTimeoutEventHandler TerminationTimeoutEvent;

    public void PostTransaction(SequenceTransaction transaction)
    {
      lock (m_Queue)
      {
        m_Queue.Enqueue(transaction);
        Monitor.Pulse(m_Queue);
      }
    }

    public void stopSequencerThread()
    {
      lock (m_Queue)
      {
        m_Running = false;
        Monitor.Pulse(m_Queue);
      }
      if (Thread.CurrentThread != m_Thread)
        m_Thread.Join(5000);
    }

    internal void RaisePrepareMethod(PreflightData data)
    {
      EventPrepareMethod handler = PrepareMethod;
      if (handler != null)
        handler(data);
    }

    /// <summary>
    /// An injection starts the GC run when the driver starts runs itself; while a sequence runs the host
    /// has to wait for the GC before it ends the batch.
    /// </summary>
    internal void OnBroadcast(Broadcast broadcast)
    {
      if (broadcast == Broadcast.Inject && DeviceManager.UseSoftStart())
        StartRun();
      if (broadcast == Broadcast.SequenceStarted || broadcast == Broadcast.SequenceStopped)
      {
        bool delay = broadcast == Broadcast.SequenceStarted;
        if (TerminationTimeoutEvent != null && delay)
          TerminationTimeoutEvent(60);
        if (DelayTerminationEvent != null)
          DelayTerminationEvent(delay);
      }
    }

    /// <summary>Waits (up to a minute) until the GC is ready for its method, then starts the run.</summary>
    internal void StartRun()
    {
      DateTime until = DateTime.UtcNow.AddMinutes(1);
      while (m_Running)
      {
        var status = new Transaction_HandleGCStatusRequest(false);
        status.SendTransaction();
        if (status.TransactionStatus != TransactionStatus.Completed)
          break;
        Readiness readiness = status.GC_Status.Readiness;
        if (readiness == Readiness.MethodReady || readiness == Readiness.MethodReadyWithFault || DateTime.UtcNow > until)
          break;
        Thread.Sleep(200);
      }
      var start = new Transaction_GC_Command(Transaction_GC_Command.Type.Start);
      start.SendTransaction();
      if (start.TransactionStatus != TransactionStatus.Completed)
        DeviceManager.AuditMessage(AuditLevel.Error, "The GC did not start the run: it is not ready.");
    }

    private void Work()
    {
      while (true)
      {
        SequenceTransaction next;
        lock (m_Queue)
        {
          while (m_Running && m_Queue.Count == 0)
            Monitor.Wait(m_Queue);
          if (!m_Running)
            return;
          next = m_Queue.Dequeue();
        }
        try
        {
          next.Execute(this);
        }
        catch (Exception ex)
        {
          DeviceManager.AuditMessage(AuditLevel.Error, "GC sequencer: " + ex.Message);
        }
      }
    }
  }
}
