using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tests
{
    /// <summary>
    /// The integration table (052) of an injection with peaks on a data vault of the tests (018's DataVault): the
    /// table is made by the report view's table registry (Mivotor.ReportView.Tables) for the Studio's environment of
    /// the injection's sequence (021, under xvfb), renders into a sheet of the spreadsheet wrapper (108) as the report
    /// pane's tables do, and lists the peaks of the current injection with its default columns.
    /// </summary>
    public class IntegrationTableTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public IntegrationTableTests()
        {
            // the licence client the shell registers (005, not in the build): it grants nothing; the report pane reads it
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        /// <summary>The client the Studio opens in; its frames close (rolling their transactions back) while it is open.</summary>
        private ItemCache m_Cache;

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Cache?.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>
        /// The sequence "Run 1" whose injection "Sample" has a UV signal with two Gaussian peaks (at 1.5 and 3 min,
        /// area 10 each), evaluated with the method "Method" (classic detection) that names them "Alpha" and "Beta".
        /// </summary>
        private Uri CreateSequence()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
                method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
                method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
                foreach (var component in new[] { Tuple.Create("Alpha", 1.5), Tuple.Create("Beta", 3.0) })
                {
                    IComponent item = method.Components.CreateComponent(component.Item1);
                    item.Retention.Time.Value = component.Item2;
                    item.Window.Width.Value = 0.2;
                }
                var injection = new Injection("Sample", sequence);
                injection.Status.Value = (double)InjectionStatus.Finished;
                injection.ProcessingMethodName.Value = method.Name;
                var points = new DataPointList();
                for (int i = 0; i <= 500; i++)
                {
                    double time = i * 0.01;
                    double value = 5 + 0.02 * Math.Sin(i * 1.7);
                    value += 10 / (0.05 * Math.Sqrt(2 * Math.PI)) * Math.Exp(-Math.Pow((time - 1.5) / 0.05, 2) / 2);
                    value += 10 / (0.05 * Math.Sqrt(2 * Math.PI)) * Math.Exp(-Math.Pow((time - 3.0) / 0.05, 2) / 2);
                    points.Add(new DataPoint(time, value));
                }
                new Signal(new NativeSignalReader(points, new SignalMetadata
                {
                    ChannelName = "UV_VIS_1",
                    TimeAxis = new Axis("min", "Time"),
                    SignalAxis = new Axis("mAU", "Absorbance"),
                    DetectorDevice = "UV",
                    Label = string.Empty,
                    DriverId = string.Empty,
                    User = string.Empty,
                    IsFinished = true,
                    IsContinuous = true,
                }), injection);
                scope.Complete();
                return sequence.Url;
            }
        }

        [Fact]
        public void TheIntegrationTableListsThePeaksOfTheCurrentInjection()
        {
            Uri sequenceUrl = CreateSequence();
            m_Cache = m_Vault.OpenCache();
            {
                FrameInfo frame = FrameManager.OpenSequenceFrame(ItemCache.GetItem<ISequence>(sequenceUrl), null, null, null);
                frame.ActivateFrame();
                for (int i = 0; i < 10; i++)
                    Application.DoEvents();

                IReportTable table = ReportTableFactory.CreateReportTable("integration", frame.Environment, Guid.NewGuid());
                using (var spreadsheet = new FormulaOneSpreadsheet())
                {
                    ICellRenderer cells = spreadsheet.Workbook.Sheets.First().CellRenderer;
                    table.Renderer = cells;
                    table.Visible = true;
                    table.Render();

                    // The rows are the peaks of the current injection's chromatogram, in their order, with the
                    // default columns: number, name (of the identified component), retention time and area.
                    IInjection injection = ItemCache.GetItem<ISequence>(sequenceUrl).Injections.Cast<IInjection>().Single();
                    IPeak[] peaks = injection.Signals.Values.Single().Chromatogram.Peaks.Cast<IPeak>().ToArray();
                    Assert.True(peaks.Length >= 2);
                    Assert.Equal(4, table.NumberOfColumns);
                    Assert.Equal(peaks.Length, table.NumberOfBodyRows);
                    int first = table.NumberOfHeaderRows;
                    for (int i = 0; i < peaks.Length; i++)
                    {
                        Assert.Equal((i + 1).ToString(), cells.GetText(first + i, 0));
                        Assert.Equal(peaks[i].ApexPoint.X, Convert.ToDouble(cells.GetValue(first + i, 2)), 6);
                        Assert.Equal(peaks[i].Area, Convert.ToDouble(cells.GetValue(first + i, 3)), 6);
                    }
                    Assert.Equal("Alpha", cells.GetText(first, 1));
                    Assert.InRange(Convert.ToDouble(cells.GetValue(first, 2)), 1.48, 1.52);
                    Assert.InRange(Convert.ToDouble(cells.GetValue(first, 3)), 9.8, 10.2);
                    Assert.Equal("Beta", cells.GetText(first + peaks.Length - 1, 1));
                }
            }
        }

        [Fact]
        public void TheFractionTablesPropertiesOpenAndAChannelPickedOnTheFilterPageReachesTheTable()
        {
            Uri sequenceUrl = CreateSequence();
            m_Cache = m_Vault.OpenCache();
            FrameInfo frame = FrameManager.OpenSequenceFrame(ItemCache.GetItem<ISequence>(sequenceUrl), null, null, null);
            frame.ActivateFrame();
            for (int i = 0; i < 10; i++)
                Application.DoEvents();

            // as the report pane hands the property window a table's content: the table is its command target
            IReportTable table = ReportTableFactory.CreateReportTable("fraction", frame.Environment, Guid.NewGuid());
            using (var spreadsheet = new FormulaOneSpreadsheet())
            {
                table.Renderer = spreadsheet.Workbook.Sheets.First().CellRenderer;
                Func<Frame.PropertyWindow.IPropertyWindowContent> properties = () =>
                {
                    var content = table.CreateReportTablePropertyWindowContent();
                    ((IObjectWithChangeCommandTarget)content).ChangeCommandTarget = (IChangeCommandTarget)table;
                    return content;
                };
                var window = properties();
                using (var form = new Form())
                {
                    // every page opens (the Filter page selects the table's channel selection when it gets its target)
                    for (int i = 0; i < window.NumberOfPages; i++)
                        form.Controls.Add(window.GetPage(i));
                    form.Show();
                    ComboBox channels = All(window.GetPage(0)).OfType<ComboBox>().Single();
                    Assert.Equal(3, channels.Items.Count);
                    channels.SelectedIndex = 2;
                }
                // the table took the channel: a new Filter page shows it
                ComboBox shown = All(properties().GetPage(0)).OfType<ComboBox>().Single();
                Assert.Equal("UV_VIS_1", shown.Text);
            }
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }
    }
}
