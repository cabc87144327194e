using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.CustomFormulasList;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas.Tests
{
    /// <summary>
    /// The custom formulas manager that the report views (047, 052) ask the service locator for, registered as the
    /// shell registers it, on the Studio (021) open on a sequence of the tests' vault (under xvfb).
    /// </summary>
    public class CustomFormulasTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;

        public CustomFormulasTests()
        {
            m_Cache = m_Vault.OpenCache();
            // the licence client the shell registers (005, not in the build): it grants nothing; the report pane reads it
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
            m_Vault.AddService<ICustomFormulasManagerCreator>(new CustomFormulasManagerCreator());
            // the console's answers (the shell's, 005, is not in the build): no sequence is read-only
            m_Vault.AddService<Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IConsoleProxy>(new global::Chromeleon.Tests.CommonControls.PropertiesDialogTests.Console());
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        private static Form ManagerDialog()
        {
            Application.DoEvents();
            return Application.OpenForms.Cast<Form>().SingleOrDefault(form => form.Controls.OfType<CustomFormulasList>().Any());
        }

        [Fact]
        public void TheManagerOpensOnTheStudiosSequenceStoresAFormulaAddedInItsListThereAndClosesOnASecondCall()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Blank", sequence);
                sequence.AddCustomFormula(new CustomFormula("Ratio", "peak.area / 2"));
                scope.Complete();
                url = sequence.Url;
            }
            FrameInfo frame = FrameManager.OpenFrame(ItemCache.GetItem<ISequence>(url));
            frame.ActivateFrame();
            var manager = Mivotor.Chromeleon.Common.ServiceLocator.GetService<ICustomFormulasManagerCreator>();

            manager.ShowDialog(null, frame.Environment);
            Form dialog = ManagerDialog();
            Assert.NotNull(dialog);
            dialog.Controls.OfType<CustomFormulasList>().Single().AddCustomFormula(new CustomFormula("Twice", "peak.area * 2"));

            ISequence shown = (ISequence)frame.DataItem;
            Assert.Equal(new[] { "Ratio", "Twice" }, ((ICustomFormulaSource)shown).GetCustomFormulas().Select(formula => formula.Name).ToArray());
            manager.ShowDialog(null, frame.Environment);
            Assert.Null(ManagerDialog());
        }
    }
}
