using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.LicenseManagement.Stubs;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Xunit;

namespace Chromeleon.Tests.CommonControls
{
    /// <summary>
    /// 014's properties dialog of a sequence (DataItemHelper.ShowItemProperties) on a data vault of the
    /// tests (018's DataVault), worked as a user works it: the comment typed into its box, OK or Cancel pressed.
    /// </summary>
    public class PropertiesDialogTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public PropertiesDialogTests()
        {
            // The services the console registers for its pages (015's ConsoleProxy is above this part), and
            // the licence client of the common library that grants no licence.
            m_Vault.AddService<IConsoleProxy>(new Console());
            m_Vault.AddService<ILicenseClient>(LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" (comment "first") in the folder "Samples", committed.</summary>
        private Uri CreateSequence()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var sequence = new Sequence("Run 1", folder) { Title = "first" };
                scope.Complete();
                return sequence.Url;
            }
        }

        /// <summary>Opens the sequence's properties as the console does; the user's work is done once the dialog shows.</summary>
        private DialogResult ShowProperties(Uri sequenceUrl, Action<PropertiesForm> work)
        {
            using (m_Vault.OpenCache())
            using (var owner = new Form())
            using (var timer = new Timer { Interval = 100 })
            {
                owner.Show();
                int ticks = 0;
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<PropertiesForm>().FirstOrDefault(form => form.Visible);
                    if (dialog != null)
                    {
                        timer.Stop();
                        work(dialog);
                    }
                    else if (++ticks > 600)
                    {
                        // No dialog after a minute: whatever shows instead is closed so the test ends.
                        timer.Stop();
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form != owner).ToList())
                            form.Close();
                    }
                };
                timer.Start();
                return ItemCache.GetItem<ISequence>(sequenceUrl).ShowItemProperties(owner);
            }
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return parent.Controls.Find(name, true).OfType<T>().Single();
        }

        private string ReadComment(Uri sequenceUrl)
        {
            // another client of the vault
            using (m_Vault.OpenCache())
                return ItemCache.GetItem<ISequence>(sequenceUrl).Title;
        }

        [Fact]
        public void TheCommentChangedInTheSequencePropertiesIsSavedAndReadBackByAnotherClient()
        {
            Uri sequenceUrl = CreateSequence();

            DialogResult result = ShowProperties(sequenceUrl, dialog =>
            {
                Find<TextBox>(dialog, "m_Comment").Text = "checked standards";
                Find<Button>(dialog, "m_ButtonOK").PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("checked standards", ReadComment(sequenceUrl));
        }

        [Fact]
        public void ACommentChangedAndCancelledIsNotSaved()
        {
            Uri sequenceUrl = CreateSequence();

            DialogResult result = ShowProperties(sequenceUrl, dialog =>
            {
                Find<TextBox>(dialog, "m_Comment").Text = "not wanted";
                Find<Button>(dialog, "m_ButtonCancel").PerformClick();
            });

            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("first", ReadComment(sequenceUrl));
        }

        [Fact]
        public void TheStoredInstrumentOfASequenceIsShownWhenNoInstrumentServerReachesIt()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<Sequence>(sequenceUrl);
                sequence.Server = "pc1";
                sequence.Instrument = "HPLC 1";
                scope.Complete();
            }

            string shown = null;
            DialogResult result = ShowProperties(sequenceUrl, dialog =>
            {
                shown = Find<TextBox>(dialog, "m_TextBoxInstrument").Text;
                Find<Button>(dialog, "m_ButtonCancel").PerformClick();
            });

            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("HPLC 1", shown);
        }

        /// <summary>The console's answers for the pages: every action may be done, no sequence is read-only.</summary>
        internal class Console : IConsoleProxy
        {
            public CanPerformResult CanPerform(IEnumerable<IDataItem> dataItems, DataItemAction action) { return new CanPerformResult(); }
            public CanPerformResult CanPerform(IDataItem dataItem, DataItemAction action) { return new CanPerformResult(); }
            public void Refresh(Uri dataItemUri, bool resetCache = true) { }
            public void BeginRefresh(Uri dataItemUri, bool resetCache = true) { }
            public DialogResult ShowItemProperties(IDataItem item, Control owner, params object[] args) { return item.ShowItemProperties(owner, args); }
            public bool IsSequenceReadOnly(ISequence sequence) { return false; }
            public void OpenStudio(Uri dataItemUri, string channelName) { }
        }
    }
}
