using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.CustomFormulasList;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
    /// <summary>
    /// Shows the custom formulas of the data presentation's sequence or query (the sources of its
    /// <see cref="CustomFormulaBroker"/>) in a window where they are added, changed and removed; a
    /// second call while the window is open closes it. The program registers it in the service
    /// locator, where the report views (047, 052) find it.
    /// </summary>
    public class CustomFormulasManagerCreator : ICustomFormulasManagerCreator
    {
        public void ShowDialog(IReportObject reportContext, IDataPresentationEnvironment environment)
        {
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }

            OtherContextData formulaData = environment.Context.GetOtherData(OtherContextData.DATAID_CUSTOMFORMULADATA);
            CustomFormulaBroker broker = formulaData != null ? formulaData.DataObject as CustomFormulaBroker : null;
            if (broker == null)
            {
                return;
            }

            if (broker.FormulasManagerDialog != null)
            {
                broker.FormulasManagerDialog.Close();
                return;
            }

            // The formulas are kept in the sequence or query (whose list shows the formulas of all
            // its items); a data presentation of a single item keeps them in that item.
            ICustomFormulaSource storage = (broker.Sequence as ICustomFormulaSource) ?? (broker.InjectionQueryDataItem as ICustomFormulaSource);
            IEnumerable<ICustomFormulaSource> sources = Enumerable.Empty<ICustomFormulaSource>();
            if (storage == null)
            {
                storage = broker.GetSources().FirstOrDefault();
                sources = broker.GetSources().Where(source => source != storage).ToList();
            }

            var list = new CustomFormulasList { Dock = DockStyle.Fill };
            var dialog = new Form
            {
                Text = Resources.CustomFormulasManager_Title,
                ClientSize = new Size(640, 400),
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                ShowInTaskbar = false
            };
            dialog.Controls.Add(list);
            list.InitializeList(sources, storage, reportContext);
            dialog.FormClosed += (sender, e) =>
            {
                broker.FormulasManagerDialog = null;
                dialog.Dispose();
            };
            broker.FormulasManagerDialog = dialog;
            dialog.Show(Form.ActiveForm);
        }
    }
}
