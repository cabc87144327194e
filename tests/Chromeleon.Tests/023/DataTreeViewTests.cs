using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Mivotor.Chromeleon.DataViews.Tests
{
    /// <summary>
    /// The data navigator's tree (023 DataTreeView) on the tests' vault, with the administrator logged on behind the
    /// licence check (under xvfb). No console hosts it here (the shell's console, 005, is not in the build): the
    /// tree runs without one, as its designer constructor makes it. Selecting a node hands the item to the console
    /// (HandleNodeSelection reads the console's selected item), so selection waits for 005.
    /// </summary>
    public class DataTreeViewTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;
        private readonly Uri m_SequenceUrl;
        private readonly Form m_Form = new Form();
        private readonly DataTreeView m_DataTree = new DataTreeView();

        public DataTreeViewTests()
        {
            m_Cache = m_Vault.OpenCache();
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var folder = new SubFolder("Samples", vault);
                var sequence = new Sequence("Run 1", folder);
                new Injection("Blank", sequence);
                new Sequence("Run 2", vault);
                new SubFolder("Archive", folder);
                scope.Complete();
                m_SequenceUrl = sequence.Url;
            }
            m_DataTree.Dock = DockStyle.Fill;
            m_Form.Controls.Add(m_DataTree);
            m_Form.Show();
            Pump();
        }

        public void Dispose()
        {
            m_Form.Dispose();
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        private static void Pump()
        {
            // nodes queued while loading are handled when the application is idle
            var until = DateTime.Now.AddSeconds(1);
            while (DateTime.Now < until)
                Application.DoEvents();
        }

        private TreeViewAdv Tree
        {
            get { return m_DataTree.Controls.OfType<TreeViewAdv>().Single(); }
        }

        private static string[] Texts(TreeNodeAdvCollection nodes)
        {
            return nodes.Cast<TreeNodeAdv>().Select(node => node.Text).ToArray();
        }

        private TreeNodeAdv VaultNode()
        {
            string name = ItemCache.GetItem<IDataSource>(m_Vault.Url).Name;
            return Tree.Nodes.Cast<TreeNodeAdv>().Single(node => node.Text == name);
        }

        [Fact]
        public void TheTreeListsTheVaultAndExpandingItListsItsFoldersAndSequences()
        {
            TreeNodeAdv vault = VaultNode();
            vault.Expand();
            Pump();

            Assert.Equal(new[] { "Samples", "Run 2" }, Texts(vault.Nodes).Where(text => text == "Samples" || text == "Run 2").ToArray());
            TreeNodeAdv samples = vault.Nodes.Cast<TreeNodeAdv>().Single(node => node.Text == "Samples");
            samples.Expand();
            Pump();
            // folders before sequences, the injections not listed
            Assert.Equal(new[] { "Archive", "Run 1" }, Texts(samples.Nodes));
        }
    }
}
