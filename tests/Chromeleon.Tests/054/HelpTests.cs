/*
 * Tests help topics on controls and the choice of help file. HelpControl raises HelpRequested on
 * demand, and SimpleHelpManagerProvider ties topics to controls. CaptureHelpLog records
 * HelpManager's log4net messages in a memory appender while an action runs. LookupRunner runs
 * HelpManager in a separate application domain after writing an installation folder to the
 * registry. Mono keeps that registry under the MONO_REGISTRY_PATH folder the test sets, and
 * Display reports what the lookup found for a culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Xunit;

namespace Mivotor.Chromeleon.Help.Tests
{
    public class HelpTests
    {
        private class HelpControl : Control
        {
            /// <summary>
            /// OnHelpRequested is protected, so this subclass exposes it.
            /// </summary>
            public void RequestHelp()
            {
                OnHelpRequested(new HelpEventArgs(System.Drawing.Point.Empty));
            }
        }

        private static string[] CaptureHelpLog(Action action)
        {
            var appender = new MemoryAppender();
            // The logger HelpManager writes to; the cast to Logger gives access to its appenders.
            var logger = (Logger) LogManager.GetLogger(typeof(HelpManager)).Logger;
            logger.Repository.Configured = true;
            logger.AddAppender(appender);
            try
            {
                action();
            }
            finally
            {
                // The appender is removed in finally, so later logging is not collected; its
                // events are read afterwards.
                logger.RemoveAppender(appender);
            }
            return appender.GetEvents().Select(e => e.RenderedMessage).ToArray();
        }

        [Fact]
        public void HelpRequestOnControlAsksForItsTopicNumber()
        {
            var provider = new SimpleHelpManagerProvider();
            var control = new HelpControl();
            provider.SetAssociatedHelpTopic(control, HelpTopicId.ChromPlot_General);
            // A second topic replaces the first without hooking the control twice.
            provider.SetAssociatedHelpTopic(control, HelpTopicId.ChromPlot_AddOverlay);

            // The method group serves as the action, so the request runs while the log is
            // captured.
            string[] log = CaptureHelpLog(control.RequestHelp);

            Assert.Equal(HelpTopicId.ChromPlot_AddOverlay, provider.GetAssociatedHelpTopic(control));
            // No help file is installed here, so the request ends without opening a viewer.
            Assert.Equal(new[]
            {
                "Display the topic id: ChromPlot_AddOverlay with the corresponding topic number: 2",
                "No help file present"
            }, log);
        }

        [Fact]
        public void TopicSetBackToNoneStopsHelpRequestsUntilATopicIsSetAgain()
        {
            var provider = new SimpleHelpManagerProvider();
            var control = new HelpControl();
            provider.SetAssociatedHelpTopic(control, HelpTopicId.ChromPlot_General);
            provider.SetAssociatedHelpTopic(control, HelpTopicId.None);

            // With topic None the request logs nothing at all.
            Assert.Empty(CaptureHelpLog(control.RequestHelp));
            Assert.Equal(HelpTopicId.None, provider.GetAssociatedHelpTopic(control));

            // Setting a topic again hooks the control once, so help opens once.
            provider.SetAssociatedHelpTopic(control, HelpTopicId.ChromPlot_General);
            // Exactly one message starts with the display text, so setting the topic again hooked
            // the control a single time.
            Assert.Single(CaptureHelpLog(control.RequestHelp), m => m.StartsWith("Display the topic id: ChromPlot_General"));
        }

        /// <summary>
        /// Runs the help manager in its own application domain, so its search paths are read from
        /// the registry set up here.
        /// </summary>
        public class LookupRunner : MarshalByRefObject
        {
            public void Install(string instDir)
            {
                // Under Mono this HKLM key is stored in the folder named by MONO_REGISTRY_PATH.
                RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Mivotor\\Chromeleon\\7");
                key.SetValue("InstDir", instDir);
                key.Close();
            }

            /// <summary>Gives "viewer" when a help file was found and the viewer was called.</summary>
            public string Display(string culture)
            {
                CultureInfo previous = Thread.CurrentThread.CurrentCulture;
                // The culture is switched for the lookup and restored in finally.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                try
                {
                    // DisplayTopicId gives a bool, so the string is "True" or "False".
                    return new HelpManager().DisplayTopicId(new Control(), HelpTopicId.ChromPlot_General).ToString();
                }
                catch (DllNotFoundException)
                {
                    // The test counts a DllNotFoundException as having reached the viewer.
                    return "viewer";
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = previous;
                }
            }
        }

        [Fact]
        public void HelpFileIsChosenByCultureWithEnglishFallback()
        {
            string root = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            // At first only an empty CM7Help_DE.chm exists.
            File.WriteAllText(Path.Combine(bin, "CM7Help_DE.chm"), "");
            string previousRegistry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            // The variable is set before the domain is created; its previous value is restored in
            // finally.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            AppDomain domain = AppDomain.CreateDomain("help", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // LookupRunner derives from MarshalByRefObject, so this is a proxy and its calls
                // run in the new domain.
                var runner = (LookupRunner) domain.CreateInstanceAndUnwrap(typeof(LookupRunner).Assembly.FullName, typeof(LookupRunner).FullName);
                runner.Install(root);

                // de-DE finds CM7Help_DE.chm. fr-FR finds no file and gives "False". Once
                // CM7Help_EN.chm exists, fr-FR falls back to it.
                Assert.Equal("viewer", runner.Display("de-DE"));
                Assert.Equal("False", runner.Display("fr-FR"));
                File.WriteAllText(Path.Combine(bin, "CM7Help_EN.chm"), "");
                Assert.Equal("viewer", runner.Display("fr-FR"));
            }
            finally
            {
                // The domain is unloaded even when an assertion failed.
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previousRegistry);
            }
        }
    }
}
