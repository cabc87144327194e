/*
 * Opens the baseline channel selector with no instrument assigned and checks that the form shows
 * while its Instrument stays null.
 */
using Xunit;

namespace Mivotor.Chromeleon.InstrumentViews.Tests
{
    /// <summary>The channel selector of baseline monitoring (run under xvfb-run).</summary>
    public class MonitorBaselineChannelSelectorFormTests
    {
        [Fact]
        public void TheSelectorOpensWhileNoInstrumentIsAssigned()
        {
            using (var form = new MonitorBaselineChannelSelectorForm())
            {
                form.Show();
                Assert.Null(form.Instrument);
                Assert.True(form.Visible);
            }
        }
    }
}
