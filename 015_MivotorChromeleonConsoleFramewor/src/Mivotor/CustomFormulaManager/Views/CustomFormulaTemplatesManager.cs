using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.CustomFormulasList;
using Mivotor.Chromeleon.Data;

namespace Mivotor.CustomFormulaManager.Views
{
    /// <summary>
    /// The custom formula templates of a data vault (the formulas the vault keeps for its sequences and
    /// queries), added and removed in 014's formula list. The changes are saved together when the dialog
    /// is closed with OK; Cancel drops them. Written from its caller (015's ConsoleHelper.ShowCustomFormulasEditor).
    /// </summary>
    public class CustomFormulaTemplatesManager : Form
    {
        private readonly IDataSource m_DataVault;
        private readonly CustomFormulasList m_List = new CustomFormulasList { Dock = DockStyle.Fill };
        private CacheTransactionScope m_Scope;

        public CustomFormulaTemplatesManager(IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");
            m_DataVault = dataVault;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            Text = dataVault.Name;
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(m_List);
            Controls.Add(buttons);
        }

        /// <summary>The list showing the vault's formulas.</summary>
        public CustomFormulasList FormulasList
        {
            get { return m_List; }
        }

        protected override void OnLoad(EventArgs e)
        {
            m_Scope = new CacheTransactionScope();
            m_List.InitializeList(Enumerable.Empty<ICustomFormulaSource>(), (ICustomFormulaSource)m_DataVault, null);
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (m_Scope != null)
            {
                if (DialogResult == DialogResult.OK)
                    m_Scope.Complete();
                m_Scope.Dispose();
                m_Scope = null;
            }
        }
    }
}
