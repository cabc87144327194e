/*
 * Opens the 005 shell forms and controls inside a program scope and a test vault whose cache is
 * open. It then requires every name listed in Shell005 to appear in m_Seen and m_Faults to be
 * empty, reporting the missing names or the collected faults in the assertion message. The class
 * is partial: the other parts share these fields and the Open and Host helpers.
 */
using System.Linq;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>005's forms and controls that read their layout from their .resx, with the administrator logged on to the tests' vault.</summary>
        private static readonly string[] Shell005 =
        {
            "PreferencesForm", "UnhandledExceptionForm", "MainStatus", "VaultStatusView", "InvalidLicenseForm", "LicensesNotGrantedForm",
            "ShellForm",
        };

        [Fact]
        public void EveryVisibleControlOf005HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // The program scope is opened before the vault, and the vault is registered with the
            // shell services before any form is built. This way the forms find a vault once they
            // are created.
            Mivotor.Chromeleon.Shell.Tests.ShellServices.OpenProgramScope();
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                Mivotor.Chromeleon.Shell.Tests.ShellServices.Register(vault);
                Open("ShellForm", Mivotor.Chromeleon.Shell.ShellForm.CreateMainWindow());
                Open("PreferencesForm", new Mivotor.Chromeleon.Shell.PreferencesForm());
                Open("UnhandledExceptionForm", new Mivotor.Chromeleon.Shell.UnhandledExceptionForm());
                // MainStatus and VaultStatusView are controls rather than forms, so they go
                // through Host before Open.
                Open("MainStatus", Host(new Mivotor.Chromeleon.Shell.MainStatus()));
                Open("VaultStatusView", Host(new Mivotor.Chromeleon.Shell.VaultStatusView()));
                Open("InvalidLicenseForm", new Mivotor.Chromeleon.Shell.InvalidLicenseForm());
                Open("LicensesNotGrantedForm", new Mivotor.Chromeleon.Shell.LicensesNotGrantedForm());
            }
            Allow038();

            // The list is checked only after the vault and cache are disposed, so all forms were
            // opened while they were live.
            string[] unseen = Shell005.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
    }
}
