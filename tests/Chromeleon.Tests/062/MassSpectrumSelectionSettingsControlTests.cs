using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The selection page of the mass spectrum editor (062): a scan number typed into its box and committed with Return.
    /// </summary>
    public class MassSpectrumSelectionSettingsControlTests
    {
        [Fact]
        public void ALoneRangeSeparatorCommittedAsScanNumberSelectsScanZero()
        {
            using (var control = new MassSpectrumSelectionSettingsControl())
            {
                var settings = new MassSpectrumSelectionSettings { SelectionType = MassSpectrumSelectionType.ScanNumber, ScanNumberStart = 5, ScanNumberEnd = 5 };
                control.SelectionSettings = settings;
                var box = (TextBox)control.Controls.Find("m_TextBoxScanNumber", true)[0];

                // the user types a dash only (the range separator) and presses Return
                box.Text = "-";
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });

                // like empty text, it parses to 0, as a range 0 to 0
                Assert.Equal(0, control.SelectionSettings.ScanNumberStart);
                Assert.Equal(0, control.SelectionSettings.ScanNumberEnd);
            }
        }
    }
}
