using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The fraction peak selection editor (062) as the column page (052) of a fraction table, made for the Studio's
    /// environment of a sequence as the report pane makes its tables, opens it for a formula's frac.peak (under xvfb):
    /// the greatest peak by height chosen in it and confirmed with OK is in the column's formula, and the committed
    /// line in the table's column.
    /// </summary>
    public class FractionPeakSelectionEditorTests : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly DataVault m_Vault = new DataVault();

        public FractionPeakSelectionEditorTests()
        {
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Vault.Dispose();
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Any).GetValue(owner);
        }

        [Fact]
        public void TheGreatestPeakChosenInTheFractionPeakEditorIsInTheColumnsFormulaAfterOK()
        {
            using (m_Vault.OpenCache())
            {
                Uri url;
                using (var scope = new CacheTransactionScope())
                {
                    var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Sample", sequence);
                    scope.Complete();
                    url = sequence.Url;
                }
                FrameInfo frame = FrameManager.OpenSequenceFrame(ItemCache.GetItem<ISequence>(url), null, null, null);
                frame.ActivateFrame();
                Application.DoEvents();

                // a fraction table shown in a sheet, its first column selected, and its column page as the property window gets it
                IReportTable table = ReportTableFactory.CreateReportTable("fraction", frame.Environment, Guid.NewGuid());
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (var form = new Form())
                {
                    table.Renderer = spreadsheet.Workbook.Sheets.First().CellRenderer;
                    table.Visible = true;
                    table.Render();
                    table.GetType().GetProperty("SelectedColumnIndex").SetValue(table, 0, null);
                    var content = table.CreateReportTablePropertyWindowContent();
                    ((IObjectWithChangeCommandTarget)content).ChangeCommandTarget = (IChangeCommandTarget)table;
                    Control page = Enumerable.Range(0, content.NumberOfPages).Where(i => content.GetPageName(i) == "Report column").Select(i => content.GetPage(i)).Single();
                    form.ClientSize = page.Size;
                    page.Dock = DockStyle.Fill;
                    form.Controls.Add(page);
                    form.Show();
                    Application.DoEvents();

                    // the fraction's peak written as the column's formula, the caret put on the peak
                    const string formula = "frac.peak(\"Nearest\").area";
                    var box = (FormulaTextBox)Field(page, "m_FormulaTextBox");
                    FormulaLineViewModel line = box.Model;
                    line.Text = formula;
                    line.CaretPosition = formula.IndexOf("peak", StringComparison.Ordinal) + 2;
                    var button = (Button)Field(page, "m_ParameterButton");
                    Assert.True(button.Enabled);

                    // in the dialog: the greatest peak, by height, then OK as the user clicks it (leaving the list)
                    EventHandler answer = null;
                    answer = (sender, e) =>
                    {
                        var dialog = Application.OpenForms.OfType<ParameterEditorWrapperDialog>().FirstOrDefault(d => d.Visible);
                        if (dialog == null)
                            return;
                        Application.Idle -= answer;
                        ((RadioButton)dialog.Controls.Find("m_GreatestRadioButton", true).Single()).Checked = true;
                        var greatest = (ComboBox)dialog.Controls.Find("m_GreatestComboBox", true).Single();
                        greatest.Focus();
                        greatest.SelectedIndex = 4; // width, at 5 %, 10 %, 50 %, height, area
                        var ok = (Button)dialog.AcceptButton;
                        ok.Focus();
                        ok.PerformClick();
                    };
                    Application.Idle += answer;
                    button.PerformClick();
                    Application.Idle -= answer;
                    Assert.Equal("frac.peak(\"By Height\").area", line.Text);

                    // the line committed as Enter or leaving it commits it: the table's column takes the formula
                    box.Commit();
                    Assert.Equal("frac.peak(\"By Height\").area", ((ReportTableColumnHeader)((IChangeCommandTarget)table).QueryStatus("ColumnHeader", 0)).GetFormula());
                    ((IDisposable)content).Dispose();
                }
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }
        }
    }
}
