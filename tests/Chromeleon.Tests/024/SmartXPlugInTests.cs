/*
 * Loads the pump's SmartX plug-in into an InstrumentHost that drives a simulated pump, then checks
 * the step lists it makes for startup, shutdown and standby, and the pump's state after a run.
 * Program returns the steps as lines holding a time in minutes with three decimals and an action,
 * and Run executes them on the host. Each test starts its own host through Start and stops it in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn.Tests
{
    /// <summary>The pump's smart start-up plug-in in the stand-in host, on its simulated pump (600 times real time).</summary>
    public class SmartXPlugInTests
    {
        /// <summary>
        /// The host writes its output to TextWriter.Null, and both pump and plug-in run at 600
        /// times speed. The model number and variant default to "VH-P10" and 3, and tests pass
        /// other values to reach other model behaviour.
        /// </summary>
        private static InstrumentHost Start(out SmartXRun run, string modelNo = "VH-P10", int modelVariant = 3)
        {
            var host = new InstrumentHost(TextWriter.Null);
            host.Start(new SimulatedPump { Speed = 600, ModelNo = modelNo, ModelVariant = modelVariant }, null);
            run = host.LoadSmartX(typeof(PlugIn).Assembly.Location, "Pump");
            run.Speed = 600;
            return host;
        }

        [Fact]
        public void StartupPurgesThenRampsTheFlowToTheFinalFlow()
        {
            SmartXRun run;
            InstrumentHost host = Start(out run);
            try
            {
                run.Set("startup", "Final flow", "2");
                // The steps are listed before the run so that their order can be checked after it.
                var steps = run.Program("startup").ToList();
                run.Run("startup");

                Assert.Equal("2", host.GetValue("Pump.Flow"));
                Assert.Equal("200", host.GetValue("Pump.Pressure.Value"));
                Assert.Equal("Off", host.GetValue("Pump.Purge"));
                Assert.Equal("Off", host.GetValue("Pump.Standby"));
                // The purge must be switched on before the step that waits for it to end.
                int purge = steps.FindIndex(s => s.EndsWith("set Pump.Purge=On"));
                int wait = steps.FindIndex(s => s.EndsWith("run Wait Pump.Purge = Off"));
                Assert.True(purge >= 0 && wait > purge);
                // From the wait on, the flow rises to 2 in steps of 0.5: 0, 0.5, 1, 1.5, 2.
                // Substring keeps what follows the first '='.
                Assert.Equal(new[] { "0", "0.5", "1", "1.5", "2" },
                    steps.Skip(wait).Where(s => s.Contains("set Pump.Flow=")).Select(s => s.Substring(s.IndexOf('=') + 1)));
                Assert.Equal("1.083 set Pump.Flow=2", steps.Last(s => s.Contains("set Pump.Flow=")));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ShutdownRunsTheCustomGradientAndEndsAtTheFinalFlow()
        {
            SmartXRun run;
            InstrumentHost host = Start(out run);
            try
            {
                host.Set("Pump.Flow", "1.5");
                // The gradient is a list of time:flow pairs separated by ';'. Here that means flow
                // 1 at 0 and flow 0.5 at 0.5, after which the program sets flow 0.
                run.Set("shutdown", "Define flow gradient during shutdown", "0:1;0.5:0.5");
                Assert.Equal(new[] { "0.000 set Pump.Pressure.LowerLimit=0", "0.000 set Pump.Pressure.UpperLimit=1000",
                    "0.000 set Pump.Flow=1", "0.500 set Pump.Flow=0.5", "0.500 set Pump.Flow=0" }, run.Program("shutdown"));
                run.Run("shutdown");
                Assert.Equal("0", host.GetValue("Pump.Flow"));

                // Standby has no gradient: it ramps from the current flow to its final flow in one minute.
                host.Set("Pump.Flow", "1");
                run.Set("standby", "Final flow", "0.2");
                // The third step sets the current flow of 1, which starts the one-minute ramp to
                // 0.2.
                Assert.Equal("0.000 set Pump.Flow=1", run.Program("standby")[2]);
                Assert.Equal("1.000 set Pump.Flow=0.2", run.Program("standby").Last());
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void PressureLimitsCloserThanFiveBarAreRefused()
        {
            SmartXRun run;
            InstrumentHost host = Start(out run);
            try
            {
                run.Set("startup", "Lower Limit", "10");
                run.Set("startup", "Upper Limit", "14");
                // Program itself throws for limits of 10 and 14 bar, which are only 4 apart. Only
                // the two ends of the message are checked.
                var error = Assert.Throws<InvalidOperationException>(() => run.Program("startup"));
                Assert.StartsWith("Upper Limit: The upper pressure limit must be at least 5", error.Message);
                Assert.EndsWith(" bar above the lower limit.", error.Message);

                run.Set("startup", "Upper Limit", "15");
                // 15 is exactly 5 above 10, so it is accepted.
                Assert.Contains("1.083 set Pump.Pressure.UpperLimit=15", run.Program("startup"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ManualPurgeModelsAskForTheVentScrewAndOfferAFlush()
        {
            SmartXRun run;
            InstrumentHost host = Start(out run, modelNo: "LPG-3400");
            try
            {
                var steps = run.Program("startup");
                Assert.Contains("0.000 set Pump.PurgeFlow=3", steps);
                Assert.Contains("0.000 set Pump.PurgeTime=60", steps);
                int open = steps.IndexOf("0.000 run Message Please open the vent screw.");
                int close = steps.IndexOf("0.083 run Message Please close the vent screw, when the purge is finished.");
                // The open message comes before the purge is switched on, and the close message
                // comes after the wait for its end.
                Assert.True(open >= 0 && open < steps.IndexOf("0.000 set Pump.Purge=On") && close > steps.IndexOf("0.083 run Wait Pump.Purge = Off"));
                Assert.Contains("Flush the System", run.Settings("startup"));

                // Without the purge selected, neither the purge nor its messages and wait are made.
                run.Set("startup", "Purge Pump", "off");
                // Every string containing "Purge" is ruled out, which covers PurgeFlow, PurgeTime
                // and the wait on Pump.Purge.
                Assert.DoesNotContain(run.Program("startup"), s => s.Contains("Purge") || s.Contains("Message"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DualGradientPumpsAreSelectedOnlyWhenTheMethodUsesTheirFlow()
        {
            SmartXRun run;
            InstrumentHost host = Start(out run, modelVariant: 4);
            try
            {
                run.UseMethod("Pump.Flow=0");
                // A method that sets the flow to 0 leaves this pump unused, so both programs are
                // empty.
                Assert.Empty(run.Program("startup"));
                Assert.Empty(run.Program("shutdown"));

                run.UseMethod("Pump.Flow=0.4");
                // With a flow of 0.4 in the method the pump is used: startup ends at flow 1 and
                // shutdown at 0.
                Assert.Contains("1.083 set Pump.Flow=1", run.Program("startup"));
                Assert.Contains("1.000 set Pump.Flow=0", run.Program("shutdown"));
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
