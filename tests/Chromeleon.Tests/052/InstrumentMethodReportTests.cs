/*
 * Builds an instrument method in the test vault, reads it back by URL through ItemCache, and
 * writes its text report into a string with TextReportWriter for comparison.
 * CreateInstrumentMethod needs an open cache, so each test runs inside m_Vault.OpenCache(). The
 * Localize flag of TextReportSettings decides whether numbers follow the current culture.
 */
using System;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tests
{
    /// <summary>
    /// The instrument method text report (052) of an instrument method of a vault of the tests (018's DataVault), read
    /// back from the vault as a client reads it.
    /// </summary>
    public class InstrumentMethodReportTests : IDisposable
    {
        /// <summary>
        /// One vault per test instance, disposed with it.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        private IInstrumentMethod CreateInstrumentMethod(string script)
        {
            Uri url;
            // The sequence and method are created in a transaction scope, and Complete commits
            // them. The method is fetched by its URL only after the scope ends, so the test reads
            // the stored item.
            using (var scope = new CacheTransactionScope())
            {
                // The sequence is attached to the data source found at the vault's URL.
                var sequence = new Sequence("Run", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var method = new Mivotor.Chromeleon.Data.InstrumentMethod("Gradient", "Gradient run", "LC1", "Server1",
                    new Method { Type = MethodType.UserTask, Comment = "Flow ramp", Script = script });
                sequence.InstrumentMethods.Add(method);
                scope.Complete();
                url = method.Url;
            }
            return ItemCache.GetItem<IInstrumentMethod>(url);
        }

        private static string Report(IInstrumentMethod method, InstrumentMethodTextReportSettings settings, bool localize = false)
        {
            var writer = new StringWriter();
            // The report's content comes from InstrumentMethodReport and its settings;
            // TextReportSettings carries only the localization flag.
            TextReportWriter.WriteReport(writer, new TextReportSettings { Localize = localize }, new InstrumentMethodReport(method, settings));
            return writer.ToString();
        }

        [Fact]
        public void TheReportOfAnInstrumentMethodGivesItsOverviewAndItsScriptStepByStep()
        {
            using (m_Vault.OpenCache())
            {
                // The script covers a trailing "//" comment, an untimed step, timed steps, a ";"
                // comment line and an If block.
                IInstrumentMethod method = CreateInstrumentMethod(
                    "Pump.Flow = 0.5 // start slowly\n" +
                    "0.000 Sampler.Inject\n" +
                    "; ramp\n" +
                    "1.5 Pump.Flow = 1.25\n" +
                    "If Pump.Pressure > 200\n" +
                    "Pump.Flow = 1\n" +
                    "EndIf\n");

                string report = Report(method, new InstrumentMethodTextReportSettings());

                // Steps are indented twelve spaces and If bodies two more. A time such as "1.5"
                // becomes its own line "1.500 [min]", and the run time matches the last time, 1.5.
                Assert.Equal(string.Join(Environment.NewLine,
                    "---- Overview ----",
                    "Name: Gradient",
                    "Comment: Gradient run",
                    "Run time: 1.500 [min]",
                    "Instrument: LC1 on Server1",
                    "Description: Flow ramp",
                    "---- Script ----",
                    "            Pump.Flow: 0.5",
                    "            Comment: start slowly",
                    "0.000 [min]",
                    "            Sampler.Inject: ",
                    "            Comment: ramp",
                    "1.500 [min]",
                    "            Pump.Flow: 1.25",
                    "            If Pump.Pressure > 200",
                    "              Pump.Flow: 1",
                    "            End if"), report);
            }
        }

        [Fact]
        public void ALocalizedReportWritesItsTimesInTheUsersCultureAndAnInvariantOneWithADot()
        {
            using (m_Vault.OpenCache())
            {
                IInstrumentMethod method = CreateInstrumentMethod("0.000 Sampler.Inject\n12.5 Pump.Flow = 0\n");
                // Only the overview, which holds the run time.
                var settings = new InstrumentMethodTextReportSettings { Components = InstrumentMethodReportComponents.Overview };
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    // de-DE uses a comma as decimal separator, so 12.5 is written "12,500" when
                    // localized and "12.500" otherwise.
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");

                    Assert.Contains("Run time: 12,500 [min]", Report(method, settings, true));
                    Assert.Contains("Run time: 12.500 [min]", Report(method, settings, false));
                }
                finally
                {
                    // The previous culture is restored in finally, so later tests do not run under
                    // de-DE.
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
