using System.Runtime.CompilerServices;
using Brimerel.Chromeleon.NonTargetedMSProcessing;
using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Addins;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.LicenseManagement.Stubs;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.InstrumentViews;
using Mivotor.Chromeleon.ProcessingMethodWizards;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SpectralView.Models;
using Mivotor.ObjectAuditTrail;

namespace Mivotor.Chromeleon.Shell.Tests
{
    /// <summary>
    /// The services Chromeleon.exe (005) registers before its main window opens: ShellApplication.Main's, then
    /// InstanceController.OnStartup's after logon and the licence check, on the scope of the tests' vault. The licence
    /// client grants nothing, as here.
    /// </summary>
    internal static class ShellServices
    {
        /// <summary>
        /// Opens the program's service scope first, as the program does (one scope at a time): the vault's scope, made
        /// after it, is the one the services go to. Call before the vault is made.
        /// </summary>
        public static void OpenProgramScope()
        {
            RuntimeHelpers.RunClassConstructor(typeof(ShellApplication).TypeHandle);
        }

        public static void Register(DataVault vault)
        {
            vault.AddService<ILicenseClient>(LicenseClientStub.NoFeatures);
            vault.AddService<IThirdPartyManager>(new ThirdPartyManager());
            ObjectAudittrail.Instance.Initialize(new ObjectAudittrailViewManager());
            vault.AddService<IInstrumentViewer>(new InstrumentViewer());
            vault.AddService<IWizardFactory>(new WizardFactory());
            vault.AddService<IConsoleProxy>(new ConsoleProxy(InstanceController.AppController));
            vault.AddService<IUriHandler>(new UriHandler(DefaultUriHandlerSet.ChromeleonUris));
            vault.AddService<ISpectralPlotModelBuilder>(new MassSpectralPlotModelBuilder());
            vault.AddService<ISieveResultStatusEvaluator>(new SieveResultStatusEvaluator());
            vault.AddService<IGeneralReportInfoProvider>(new GeneralReportInfoProvider());
            vault.AddService<ITxpServiceCache>(new TxpServiceCache());
            vault.AddService<ICustomFormulasManagerCreator>(new CustomFormulasManagerCreator());
        }
    }
}
