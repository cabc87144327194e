using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Tests
{
    /// <summary>
    /// The Studio (021) on a data vault of the tests (018's DataVault), opened through the frame manager as the console
    /// opens a sequence (under xvfb).
    /// </summary>
    public class FrameManagerTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injections "Blank", "Standard" and "Sample".</summary>
        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var sequence = new Sequence("Run 1", vault);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                new Injection("Sample", sequence);
                scope.Complete();
                url = sequence.Url;
            }
            return ItemCache.GetItem<ISequence>(url);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void TheStudioOpensOnASequenceAndTheDataProcessingNavigatorListsItsInjections()
        {
            using (m_Vault.OpenCache())
            {
                ISequence sequence = CreateSequence();

                FrameInfo frame = FrameManager.OpenSequenceFrame(sequence, null, null, null);
                frame.ActivateFrame();
                Application.DoEvents();

                Assert.Same(frame, FrameManager.FindFrameOfItem(sequence));
                var navigator = All(frame.Window).OfType<DataProcessingNavigationView>().Single();
                var list = All(navigator).OfType<RichListBox>().Single();
                string[] shown = list.Items.Cast<RichListBoxItem>().Select(item => item.Text).ToArray();
                Assert.True(new[] { "Blank", "Standard", "Sample" }.All(shown.Contains), string.Join(", ", shown));
            }
        }
    }
}
