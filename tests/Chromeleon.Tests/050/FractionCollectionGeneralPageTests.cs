/*
 * Exercises the fraction collector's general page through a MethodEditorSession and through the
 * host program's command line. Open writes a symbol file with the FractionCollector device and its
 * choice lists, plus a method file of InstrumentSetup lines. It then opens a session on the
 * plug-in assembly, shows its window and enters its only page. Tests find combo boxes by symbol
 * path, type into them, and read back method values, constraint errors, Enabled states and what
 * Leave returns. Edit instead runs Program.Main on the method in the 050 folder and captures
 * Console.Error. Every test calls Open or Edit, which create the folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Mivotor.DDK.V2.ASX280FC.EditorPlugIn.Tests
{
    /// <summary>The fraction collector's general page in the stand-in method editor (a window under xvfb).</summary>
    public class FractionCollectionGeneralPageTests : IDisposable
    {
        /// <summary>
        /// Choice list given to each of Rack1 to Rack6 in the symbol file; NotUsed comes first.
        /// </summary>
        private const string Racks = "NotUsed, Bottle, 10Pos_WPS, 21Pos, 22Pos_WPS, 24Pos, 36Pos_Foxy, 40Pos, 40Pos_WPS, 54Pos, 60Pos, 60Pos_Foxy, 72Pos_Foxy, 90Pos, 96Pos, 96Pos_Foxy";
        /// <summary>
        /// A fresh GUID-named folder per instance; xUnit builds a new instance for each test, so
        /// tests never share these files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "fc-" + Guid.NewGuid().ToString("N"));
        private MethodEditorSession m_Session;
        private Form m_Window;

        /// <summary>
        /// Disposes the window before the folder goes, then deletes the folder recursively with the
        /// symbol, method and saved files in it.
        /// </summary>
        public void Dispose()
        {
            if (m_Window != null)
                m_Window.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>Opens the page on a method of "Symbol=value" assignments (none: a new method) and enters it.</summary>
        private IPage Open(params string[] setup)
        {
            Directory.CreateDirectory(m_Folder);
            string symbols = Path.Combine(m_Folder, "fc.sym"), method = Path.Combine(m_Folder, "method.txt");
            // Each symbol line reads "Name: choice, choice"; Range(1, 6) adds Rack1 to Rack6 with
            // the same Racks list, so the file has eleven lines in all.
            File.WriteAllLines(symbols, new[] { "Device FractionCollector", "CollectMode: SawHorizontal, SawVertical, Meander",
                "MovementMode: Stepwise, Continue", "MoveToRinsePosOnSeqEnd: Off, On", "Valve: Drain, Collect" }
                .Concat(Enumerable.Range(1, 6).Select(i => "Rack" + i + ": " + Racks)));
            // Each assignment gets a prefix, so "Rack1=21Pos" becomes "InstrumentSetup:
            // FractionCollector.Rack1=21Pos"; with no assignments the file is written empty.
            File.WriteAllLines(method, setup.Select(s => "InstrumentSetup: FractionCollector." + s));
            // The method file is handed over only when there were assignments; otherwise null is
            // passed.
            m_Session = MethodEditorSession.Open(typeof(FractionCollectionGeneralPage).Assembly.Location, symbols, "FractionCollector",
                setup.Length == 0 ? null : method);
            m_Window = m_Session.CreateWindow();
            m_Window.Show();
            // Single throws unless the session has exactly one page.
            IPage page = m_Session.Pages.Single();
            // The page is entered before tests touch it, and the Leave calls later give null on
            // acceptance or an error text.
            m_Session.Enter(page);
            return page;
        }

        /// <summary>
        /// Yields every descendant of root depth-first, each control before its own children; root
        /// itself is not included.
        /// </summary>
        private static IEnumerable<Control> All(Control root)
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static PropertyStepComboBox Box(IPage page, string path)
        {
            // Matches the symbol path without the device prefix, such as "Rack1"; Single throws if
            // no box, or more than one, carries that path.
            return All(page.Control).OfType<PropertyStepComboBox>().Single(c => c.SymbolPath == path);
        }

        /// <summary>
        /// A complete method: two racks defined and the remaining four positions NotUsed.
        /// </summary>
        private static readonly string[] Defined = { "CollectMode=SawHorizontal", "MovementMode=Stepwise", "Rack1=21Pos", "Rack2=24Pos",
            "Rack3=NotUsed", "Rack4=NotUsed", "Rack5=NotUsed", "Rack6=NotUsed" };

        [Fact]
        public void PageEditsTheRacksOfTheMethodAndDrainsFirstInTheRun()
        {
            IPage page = Open(Defined);
            Assert.Equal("21Pos", Box(page, "Rack1").Text);
            Assert.False(Box(page, "Rack3").Enabled);

            Box(page, "Rack2").Text = "40Pos";
            // A null from Leave means the page accepted its values; Finish then commits them, and
            // the asserts below read them through full "FractionCollector." paths.
            Assert.Null(m_Session.Leave(page));
            m_Session.Finish();

            Assert.Equal("40Pos", m_Session.Method.ValueOf("FractionCollector.Rack2"));
            Assert.True(m_Session.Method.Modified);
            // The method set no Valve value, yet the first symbol step of the Run stage is
            // expected to be Valve=Drain, so the page itself adds this step.
            ISymbolStep first = m_Session.Method.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Run, false).SymbolSteps[0];
            Assert.Equal("FractionCollector.Valve=Drain", first.ToString());
        }

        [Fact]
        public void IncompatibleRackIsMarkedAndClosesTheLaterPositions()
        {
            IPage page = Open(Defined);
            // Choosing 54Pos for Rack1 is expected to reset Rack2 to NotUsed.
            Box(page, "Rack1").Text = "54Pos";
            Assert.Equal("NotUsed", Box(page, "Rack2").Text);
            Box(page, "Rack2").Text = "21Pos";

            // The constraint error is read from the box's controller, not from the box itself.
            Assert.Equal("Only 54Pos and 96Pos racks may follow this rack.", Box(page, "Rack2").Controller.SymbolValue.ConstraintError.Error);
            Assert.True(Box(page, "Rack2").Enabled);
            // While Rack2 carries an error, the position after it stays disabled; the valid 96Pos
            // below clears the error and enables Rack3.
            Assert.False(Box(page, "Rack3").Enabled);

            Box(page, "Rack2").Text = "96Pos";
            Assert.Null(Box(page, "Rack2").Controller.SymbolValue.ConstraintError.Error);
            Assert.True(Box(page, "Rack3").Enabled);
        }

        [Fact]
        public void BottleFillsEveryLaterPositionWithBottles()
        {
            IPage page = Open(Defined);
            Box(page, "Rack1").Text = "Bottle";
            // Range(2, 5) gives positions 2 to 6, read from the method directly without Leave or
            // Finish.
            Assert.All(Enumerable.Range(2, 5), i => Assert.Equal("Bottle", m_Session.Method.ValueOf("FractionCollector.Rack" + i)));
        }

        [Fact]
        public void SawVerticalWithContinuousMovementFailsValidation()
        {
            IPage page = Open(Defined);
            Box(page, "CollectMode").Text = "SawVertical";
            Box(page, "MovementMode").Text = "Continue";
            // Here Leave returns the page's refusal text instead of null.
            Assert.Equal("The collect mode SawVertical cannot be used with the movement mode Continue.", m_Session.Leave(page));
        }

        [Fact]
        public void NewMethodChecksRacksOnlyOnceAllAreChosen()
        {
            IPage page = Open();
            // A new method enables all six positions.
            Assert.All(Enumerable.Range(1, 6), i => Assert.True(Box(page, "Rack" + i).Enabled));
            Box(page, "Rack1").Text = "NotUsed";
            // While Rack2 to Rack6 are still unchosen, NotUsed in Rack1 alone raises no error.
            Assert.Null(Box(page, "Rack1").Controller.SymbolValue.ConstraintError.Error);

            foreach (int i in Enumerable.Range(2, 5))
                Box(page, "Rack" + i).Text = "NotUsed";
            // The first-position error appears on Rack1 only once every position is NotUsed.
            Assert.Equal("A rack must be defined in the first position.", Box(page, "Rack1").Controller.SymbolValue.ConstraintError.Error);
        }

        /// <summary>Runs the host's method editor on the folder's method; returns the exit code and what it wrote as errors.</summary>
        private int Edit(out string errors, params string[] edits)
        {
            // Created here as well, so Dispose finds the folder even when no session was opened.
            Directory.CreateDirectory(m_Folder);
            // The 050 folder two levels above the test assembly holds FractionCollector.sym and
            // Method.txt.
            string source = Path.Combine(Path.GetDirectoryName(typeof(FractionCollectionGeneralPageTests).Assembly.Location), "..", "..", "050");
            var error = new StringWriter();
            // Console.Error is restored in finally even if Main throws, and errors is assigned
            // there, so it holds whatever was written before a failure.
            TextWriter console = Console.Error;
            Console.SetError(error);
            try
            {
                // Each edit adds the pair "--edit" and its assignment, so two edits add four
                // arguments after "--save".
                return Program.Main(new[] { "--method-editor", typeof(FractionCollectionGeneralPage).Assembly.Location,
                    Path.Combine(source, "FractionCollector.sym"), "FractionCollector", "--method", Path.Combine(source, "Method.txt"),
                    "--save", Path.Combine(m_Folder, "saved.txt") }.Concat(edits.SelectMany(e => new[] { "--edit", e })).ToArray());
            }
            finally
            {
                Console.SetError(console);
                errors = error.ToString();
            }
        }

        [Fact]
        public void ARefusedPageSavesNothing()
        {
            string errors;
            // A nonzero exit code marks the refusal.
            Assert.NotEqual(0, Edit(out errors, "FractionCollector.CollectMode=SawVertical", "FractionCollector.MovementMode=Continue"));
            Assert.True(errors.Contains("The collect mode SawVertical cannot be used with the movement mode Continue."), errors);
            Assert.False(File.Exists(Path.Combine(m_Folder, "saved.txt")));
        }

        [Fact]
        public void AnEditNoControlTakesIsReportedAndNothingSaved()
        {
            string errors;
            // The Rack2 edit is valid on its own, yet the failing Rack7 edit still keeps saved.txt
            // from being written.
            Assert.NotEqual(0, Edit(out errors, "FractionCollector.Rack2=40Pos", "FractionCollector.Rack7=40Pos"));
            Assert.True(errors.Contains("FractionCollector.Rack7=40Pos"), errors);
            Assert.False(File.Exists(Path.Combine(m_Folder, "saved.txt")));
        }
    }
}
