/*
 * Opens a report definition for a new sequence with one injection in the printer layout editor,
 * adds formula cells to its current sheet and builds the cell properties page that the property
 * window would show. The page's content class is not public, so it is created by reflection with
 * the editor's private environment and gets its cell through the ChangeCommandTarget property. One
 * test moves the caret into a peak selection and catches the parameter dialog from an
 * Application.Idle handler, because PerformClick does not return while the modal dialog runs. The
 * other test moves the target between cells and null and compares the format list. Both tests work
 * inside an open cache and close all frames before it closes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Tests
{
    /// <summary>
    /// The cell properties page of the printer layout editor (047) on a cell whose formula is the area of a peak selected by
    /// its name: with the caret on the peak's selection, its Parameter button opens the parameter dialog (016) with 062's
    /// peak selection editor, which shows the peak's name (under xvfb).
    /// </summary>
    public class CellParameterEditorTests : IDisposable
    {
        /// <summary>
        /// Covers both public and private instance members: private fields, the content's
        /// constructor and the editor's environment.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets
        /// a fresh vault.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();

        public CellParameterEditorTests()
        {
            // Every test runs with a license client that grants no features.
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            // Frames left open by a failed test are closed before the vault is disposed, so none
            // stays open after it.
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Vault.Dispose();
        }

        private static object Field(object owner, string name)
        {
            // Looks only on the runtime type: for a field declared on a base class, GetField
            // returns null and GetValue then throws NullReferenceException.
            return owner.GetType().GetField(name, Any).GetValue(owner);
        }

        [Fact]
        public void TheParameterButtonOfANamedPeaksAreaShowsThePeakSelectionEditor()
        {
            using (m_Vault.OpenCache())
            {
                DataReportDefinition item;
                using (var scope = new CacheTransactionScope())
                {
                    var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Sample", sequence);
                    item = new DataReportDefinition("Report", new XmlDocument(), sequence);
                    scope.Complete();
                }
                // Opening the frame and pumping messages once lets its environment create the
                // active presentation object that is cast below.
                FrameInfo frame = FrameManager.OpenReportDefinition(item);
                Application.DoEvents();
                PrinterLayoutEditor editor = ((PrinterLayoutPresentationObject)frame.Environment.ActiveObject).PrinterLayoutEditor;
                var sheet = editor.CurrentReportDefinition.CurrentSheet;
                // Selects cell (0, 0), where the formula object is added.
                sheet.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(0, 0);
                const string formula = "chm.peak(\"by name\",\"Peak 1\").area";
                var cell = sheet.AddReportFormulaObject(formula);

                // the cell's page as the property window gets it, the caret put on the peak's selection
                var content = (IPropertyWindowContent)Activator.CreateInstance(typeof(PrinterLayoutEditor).Assembly.GetType(
                    "Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportFormulaPropertyWindowContent"), Any, null, new[] { Field(editor, "m_Environment") }, null);
                // Setting ChangeCommandTarget hands the new cell to the content, as the property
                // window does on selection; GetPage(0) then builds the page for that cell.
                content.GetType().GetProperty("ChangeCommandTarget").SetValue(content, cell, null);
                Control page = content.GetPage(0);
                // The page is hosted in its own form of the page's size, so its controls are
                // created and laid out before the caret and button are used.
                using (var form = new Form { ClientSize = page.Size })
                {
                    page.Dock = DockStyle.Fill;
                    form.Controls.Add(page);
                    form.Show();
                    // One pump completes the layout before the caret is placed: "peak" starts at
                    // index 4 of the formula, so the caret goes to 6, inside the peak selection,
                    // where the Parameter button must be enabled.
                    Application.DoEvents();
                    ((FormulaTextBox)Field(page, "m_TextBoxFormula")).Model.CaretPosition = formula.IndexOf("peak", StringComparison.Ordinal) + 2;
                    var button = (Button)Field(page, "m_ButtonParameter");
                    Assert.True(button.Enabled);

                    // the dialog shown: the editor's peak name field readable, then cancelled
                    string shown = null;
                    // Declared before it is assigned, so the lambda can remove itself from
                    // Application.Idle.
                    EventHandler answer = null;
                    answer = (sender, e) =>
                    {
                        // Idle fires many times, and the handler returns until a visible parameter
                        // dialog exists.
                        var dialog = Application.OpenForms.OfType<ParameterEditorWrapperDialog>().FirstOrDefault(d => d.Visible);
                        if (dialog == null)
                            return;
                        Application.Idle -= answer;
                        Control name = dialog.Controls.Find("m_PeakComboBox", true).Single();
                        // The name counts only if the combo box is visible and its screen
                        // rectangle lies inside the dialog's client area; a field placed off the
                        // dialog leaves shown null, and the test fails.
                        if (name.Visible && dialog.ClientRectangle.Contains(dialog.RectangleToClient(name.RectangleToScreen(name.ClientRectangle))))
                            shown = name.Text;
                        // Cancelling closes the modal dialog, which lets PerformClick return.
                        dialog.CancelButton.PerformClick();
                    };
                    Application.Idle += answer;
                    button.PerformClick();
                    // Removed once more in case the dialog never appeared and the handler never
                    // removed itself.
                    Application.Idle -= answer;
                    Assert.Equal("Peak 1", shown);
                }
                ((IDisposable)content).Dispose();
                // closed while the cache is open (outside it the Studio refuses to close and its window stays)
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }
        }

        /// <summary>
        /// The cell's page follows the selection as the property window passes it on: a formula cell, another one, then
        /// none (a cell without a formula). Its format list keeps the standard formats once each.
        /// </summary>
        [Fact]
        public void TheCellPageFollowsTheSelectedFormulaCellsAndNoneWithoutRepeatingItsFormats()
        {
            using (m_Vault.OpenCache())
            {
                DataReportDefinition item;
                using (var scope = new CacheTransactionScope())
                {
                    var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Sample", sequence);
                    item = new DataReportDefinition("Report", new XmlDocument(), sequence);
                    scope.Complete();
                }
                FrameInfo frame = FrameManager.OpenReportDefinition(item);
                Application.DoEvents();
                PrinterLayoutEditor editor = ((PrinterLayoutPresentationObject)frame.Environment.ActiveObject).PrinterLayoutEditor;
                var sheet = editor.CurrentReportDefinition.CurrentSheet;
                // Two formula cells: one at (0, 0), then one at (1, 0).
                sheet.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(0, 0);
                var first = sheet.AddReportFormulaObject("smp.name");
                sheet.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(1, 0);
                var second = sheet.AddReportFormulaObject("seq.name");

                var content = (IPropertyWindowContent)Activator.CreateInstance(typeof(PrinterLayoutEditor).Assembly.GetType(
                    "Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportFormulaPropertyWindowContent"), Any, null, new[] { Field(editor, "m_Environment") }, null);
                PropertyInfo target = content.GetType().GetProperty("ChangeCommandTarget");
                // The page is built for the first cell, and its format list is recorded as
                // strings.
                target.SetValue(content, first, null);
                Control page = content.GetPage(0);
                var formats = (ComboBox)Field(page, "m_ComboBoxFormat");
                Assert.NotEmpty(formats.Items);
                string[] shown = formats.Items.Cast<object>().Select(format => format.ToString()).ToArray();

                // Moves to the second cell, then to null, which stands for a selection without a
                // formula; neither move may add the standard formats a second time.
                target.SetValue(content, second, null);
                target.SetValue(content, null, null);
                Assert.Equal(shown, formats.Items.Cast<object>().Select(format => format.ToString()).ToArray());

                ((IDisposable)content).Dispose();
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }
        }
    }
}
