/*
 * Drives the instrument controller in this process against a kernel built for each test, with one
 * demo-mode A2D instrument, and checks four things: compiling a method, the driver's ready checks
 * on a single method and on a queued sequence, refusing queue changes without control, and
 * recording acquired points into the vault. The constructor sets the pipe folder variable and the
 * unit-test flags before it creates the kernel, adds the instrument, starts the kernel and
 * initialises the shared status, so `Connect` always finds the instrument. Each test starts only
 * the controller thread it needs and polls until that thread is ready. `Dispose` undoes the set-up
 * in reverse, stopping the threads before the kernel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;
using Xunit;
using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;
using Host = Mivotor.Chromeleon.InstrumentHost.InstrumentHost;
using RealTimeKernel = Mivotor.Chromeleon.Kernel.Kernel;

namespace Mivotor.Chromeleon.Instruments.Server.Tests
{
    /// <summary>
    /// The instrument controller (031) in the test's process, as its service worker starts it: the data access and raw
    /// data threads, the bridge to the real-time kernel, a WCF instrument of the logged-on user. The kernel is the
    /// stand-in (stubs/Mivotor.Chromeleon.Kernel) with one instrument "Demo…", the A2D driver on its demo box (a sine
    /// wave on channel A2D_Analog); the data is in a vault of the tests.
    /// </summary>
    public class InstrumentControllerTests : IDisposable
    {
        // The controller keeps an instrument's queue in the computer's product data folder: each test has its own instrument.
        private readonly string Instrument = "Demo" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(InstrumentControllerTests).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// A GUID makes the pipe folder unique to each test instance. The constructor publishes it
        /// through the pipes environment variable, and `Dispose` clears the variable and deletes
        /// the folder.
        /// </summary>
        private readonly string m_Pipes = Path.Combine(Path.GetTempPath(), "031-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Receives the kernel's log text. Only the kernel writes to it.
        /// </summary>
        private readonly StringWriter m_KernelLog = new StringWriter();
        private readonly DataVault m_Vault;
        private readonly RealTimeKernel m_Kernel;
        /// <summary>
        /// Both threads stay null until a test starts one of them. `Dispose` skips the null ones.
        /// </summary>
        private DataAccessThread m_DataThread;
        private RawDataThread m_RawDataThread;

        public InstrumentControllerTests()
        {
            // This is set first, ahead of the kernel and of any controller thread a test starts
            // later, so that everything created afterwards sees this test's pipe folder.
            Environment.SetEnvironmentVariable("CHROMELEON_KERNEL_PIPES", m_Pipes);
            // Both flags are static and `Dispose` never resets them, so they stay set for every
            // later test in the process.
            InstrumentData.ExecutingUnitTests = true;
            InstrumentAcquisitionInfo.ExecutingUnitTests = true;
            m_Vault = new DataVault();
            m_Kernel = new RealTimeKernel(m_KernelLog);
            // The configuration below names the device A2D, which is why the channel in the
            // scripts is A2D_Analog. It also sets DemoMode to 1.
            IDriver driver = Host.LoadDriver(Path.Combine(Folder, "Brimerel.A2D.dll"));
            m_Kernel.AddInstrument(Instrument, driver,
                "<Configuration><Driver><Device name=\"Brimerel A2D\"><Parameter name=\"DeviceName\">A2D</Parameter>" +
                "<Parameter name=\"DemoMode\">1</Parameter><Parameter name=\"InstrumentId\">1</Parameter></Device></Driver></Configuration>");
            m_Kernel.Start();
            // Initialised only after the kernel has started, because `Connect` looks the
            // instrument up through `RealTimeKernelStatus.Instance`.
            RealTimeKernelStatus.Initialize();
        }

        public void Dispose()
        {
            // A test starts at most one of the two threads, and some start none, so the null
            // entries are filtered out.
            foreach (MainThread thread in new MainThread[] { m_DataThread, m_RawDataThread }.Where(t => t != null))
            {
                // The thread first gets a cooperative stop with 20 seconds' grace, polled every 50
                // ms. Only a thread still alive after that is aborted and joined, so `Dispose`
                // never goes on to stop the kernel and the vault while a thread is still running.
                thread.RequestStop();
                DateTime end = DateTime.UtcNow.AddSeconds(20);
                while (thread.IsAlive && DateTime.UtcNow < end)
                    Thread.Sleep(50);
                if (thread.IsAlive)
                {
                    thread.Abort();
                    thread.Join();
                }
            }
            // The shared status is shut down before the kernel is stopped, and the kernel is
            // stopped before this instrument's queue files are deleted and the vault is disposed.
            RealTimeKernelStatus.Shutdown();
            m_Kernel.Stop();
            InstrumentServerQueue.DeleteFileAndDirectory(Instrument);
            m_Vault.Dispose();
            Environment.SetEnvironmentVariable("CHROMELEON_KERNEL_PIPES", null);
            // The folder may never have been created, for example when no test thread opened a
            // pipe, hence the existence check.
            if (Directory.Exists(m_Pipes))
                Directory.Delete(m_Pipes, true);
        }

        /// <summary>Starts the controller's data access thread (its pipes to the kernel and the WCF instruments).</summary>
        private void StartDataThread()
        {
            m_DataThread = new DataAccessThread();
            // The wait also ends if the thread dies during start-up, and the assertion then
            // reports that at once instead of `WaitFor` running to its 60-second timeout.
            WaitFor(() => m_DataThread.IsInitialised || !m_DataThread.IsAlive, "the data access thread");
            Assert.True(m_DataThread.IsAlive, "the data access thread ended");
        }

        private void StartRawDataThread()
        {
            m_RawDataThread = new RawDataThread("RawData", "ExecToRawDataStorage", "OnlineData");
            WaitFor(() => m_RawDataThread.IsInitialised || !m_RawDataThread.IsAlive, "the raw data thread");
            Assert.True(m_RawDataThread.IsAlive, "the raw data thread ended");
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            // Polls every 50 ms for up to 60 seconds and then throws a `TimeoutException` that
            // names what was awaited. A condition that is already true returns at once, without
            // sleeping.
            DateTime end = DateTime.UtcNow.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>The WCF instrument a client of the logged-on user gets for the instrument.</summary>
        private IWcfInstrument Connect()
        {
            // The connection is to this test's own instrument name, opened with the logged-on
            // user's data, just as a client of that user would get it.
            return new WcfInstrument(RealTimeKernelStatus.Instance.GetInstrument(Instrument), LogonData.LogonUserData);
        }

        /// <summary>A method of the instrument (its script, see 090's MethodScript) as a client sends it.</summary>
        private static Method Method(string script)
        {
            return new Method { Type = Mivotor.Chromeleon.InstrumentMethod.Interfaces.MethodType.UserTask, Script = script };
        }

        private static string Xml(Method method)
        {
            // The WCF calls take the method as serialised XML text, not as an object.
            return MethodFactory.Serialize(method, SerializationOptions.None).XmlDocument.OuterXml;
        }

        /// <summary>
        /// The rate is set at 0.000 and acquisition starts on the same step, then stops at 0.050.
        /// This is the script that raises the rate warning in the batch preflight test.
        /// </summary>
        private const string Acquisition =
            "0.000 A2D_Analog.Data_Collection_Rate = 10\n" +
            "      A2D_Analog.AcquisitionOn\n" +
            "0.050 A2D_Analog.AcquisitionOff\n";

        private static string[] Texts(IEnumerable<ReadyCheckResultItem> results, AuditLevel level)
        {
            // Keeps only the message texts of results at the given level, in their original order.
            return results.Where(r => r.Level == level).Select(r => r.Message).ToArray();
        }

        [Fact]
        public void AMethodCompiles_AndTheInstrumentChecksItsSteps()
        {
            StartDataThread();
            IWcfInstrument instrument = Connect();

            // A script that only sets the rate and switches acquisition on and off must compile
            // with no error-level result. Warnings are not checked here.
            ReadyCheckResults semantics = instrument.CheckMethodSemantics(Xml(Method(Acquisition)));
            Assert.Empty(Texts(semantics, AuditLevel.Error));

            // The compiled method goes to the kernel, which runs the driver's preflight on its steps: the voltage range
            // is not set after the start.
            ReadyCheckResults ready = instrument.ReadyCheckMethod(Xml(Method(
                "0.000 A2D_Analog.Data_Collection_Rate = 10\n" +
                "      A2D_Analog.AcquisitionOn\n" +
                "0.010 A2D_Analog.VoltageRange = 5\n" +
                "0.050 A2D_Analog.AcquisitionOff\n")));
            // The error is matched as a substring, so text the driver adds around it does not
            // matter.
            Assert.Contains(Texts(ready, AuditLevel.Error),
                t => t.Contains("The voltage range can only be set at the start of the program"));
        }

        [Fact]
        public void AStepOfASymbolTheInstrumentLacks_IsACompileError()
        {
            // No controller thread is started in this test; the semantic check is called on the
            // connection alone.
            IWcfInstrument instrument = Connect();

            // The unknown property step is put in front of a script that otherwise compiles, so it
            // is the only possible source of an error.
            ReadyCheckResults results = instrument.CheckMethodSemantics(Xml(Method("0.000 A2D_Analog.NoSuchProperty = 1\n" + Acquisition)));

            // The match is exact, down to the final full stop.
            Assert.Contains(Texts(results, AuditLevel.Error), t => t == "Unresolved symbol A2D_Analog.NoSuchProperty.");
        }

        /// <summary>A sequence "Run" in the vault for the instrument, its injections using the method "Acquire" of the script.</summary>
        private Uri CreateSequence(string script, params string[] injections)
        {
            // Returning from inside both `using` blocks still runs `Complete` first, then disposes
            // the scope and then the cache.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var sequence = new Sequence("Run", folder);
                // The method is named "Acquire" and bound to this test's instrument and this
                // machine's name. Each injection refers to it by that same name, so the two
                // strings must match.
                var method = new Mivotor.Chromeleon.Data.InstrumentMethod("Acquire", "Acquire", Instrument, Environment.MachineName, Method(script));
                sequence.InstrumentMethods.Add(method);
                foreach (string name in injections)
                {
                    var injection = new Injection(name, sequence);
                    injection.InstrumentMethodName.Value = "Acquire";
                    // Every injection gets the same position and volume; only their names differ.
                    injection.Position.Value = "RA1";
                    injection.InjectVolume.Value = 1.0;
                }
                scope.Complete();
                return sequence.Url;
            }
        }

        [Fact]
        public void AQueuedSequence_IsCheckedByTheInstrumentsBatchPreflight()
        {
            Uri good = CreateSequence(Acquisition, "Blank", "Standard");
            StartDataThread();
            IWcfInstrument instrument = Connect();
            // Control is taken before the sequence is added to the queue.
            instrument.TakeControl();
            instrument.AddSequenceQueueItem(good);

            ReadyCheckResults results = instrument.CheckSequenceQueue();

            // The driver's batch preflight finds the rate set at the start of each injection's acquisition.
            Assert.Empty(Texts(results, AuditLevel.Error));
            // The rate step and `AcquisitionOn` are both at 0.000, which is 0 min apart and so
            // less than 0.01 min. Each injection therefore raises one warning, and Blank plus
            // Standard give exactly 2.
            Assert.Equal(2, Texts(results, AuditLevel.Warning).Count(t =>
                t.Contains("The data collection rate is set less than 0.01 min before AcqOn")));
        }

        [Fact]
        public void ResettingAQueueItem_WithoutControlOfTheInstrument_IsRefused()
        {
            Uri good = CreateSequence(Acquisition, "Blank");
            StartDataThread();
            IWcfInstrument instrument = Connect();
            instrument.TakeControl();
            instrument.AddSequenceQueueItem(good);
            // Control is released only after the queue item is added, so the reset below is made
            // without control.
            instrument.ReleaseControl();

            // `Record.Exception` captures the thrown exception instead of letting it fail the
            // test; 0 is the index of the only queue item.
            Exception refused = Record.Exception(() => instrument.ResetSequenceQueueItemState(0, InstrumentServerQueue.NoChangeIdCheck));

            Assert.NotNull(refused);
            // The exception type is checked by a substring of its full name, so any fault type
            // whose name contains `ControlMissingFault` passes.
            Assert.Contains("ControlMissingFault", refused.GetType().FullName);
        }

        [Fact]
        public void ARunsDataBlock_IsRecordedIntoTheInjectionsSignal()
        {
            Uri sequenceUrl = CreateSequence(Acquisition, "Blank");
            Uri injectionUrl;
            using (m_Vault.OpenCache())
                injectionUrl = ItemCache.GetItem<ISequence>(sequenceUrl).Injections.Cast<IInjection>().Single().Url;
            StartRawDataThread();

            // Each command string is a time, then "set" or "run", then the step. The call returns
            // the points the kernel sent, keyed by channel name.
            IDictionary<string, IList<double>> sent = m_Kernel.RunInjection(Instrument, injectionUrl, new[]
            {
                "0 set A2D_Analog.Data_Collection_Rate=10",
                "0 run A2D_Analog.AcquisitionOn",
                "0.05 run A2D_Analog.AcquisitionOff",
            });

            IList<double> points = sent["A2D_Analog"];
            // At least ten points must have been sent, so the comparison below is not between two
            // empty lists.
            Assert.True(points.Count >= 10);
            double[] recorded = null;
            // Each poll opens a fresh cache so that it reads what the raw data thread has written.
            // It answers false until a signal exists and has as many points as were sent;
            // `recorded` keeps the last read. `SingleOrDefault` throws if the injection has more
            // than one signal.
            WaitFor(() =>
            {
                using (m_Vault.OpenCache())
                {
                    IInjection injection = ItemCache.GetItem<IInjection>(injectionUrl);
                    ISignal signal = injection.Signals.Values.SingleOrDefault();
                    if (signal == null)
                        return false;
                    recorded = signal.SignalReader.Select(p => p.Y).ToArray();
                    return recorded.Length == points.Count;
                }
            }, "the signal in the vault");
            // The Y values must equal the sent points exactly and in the same order.
            Assert.Equal(points.ToArray(), recorded);
        }
    }
}
