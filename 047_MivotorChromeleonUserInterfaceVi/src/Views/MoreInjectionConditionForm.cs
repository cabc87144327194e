using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The dialog of the "more conditions" of a setup condition: edits a copy of an injection query
    /// (new rules of the given kind) against the injections; <see cref="InjectionQuery"/> is the
    /// edited query (taken by the caller on OK only).
    /// </summary>
    internal class MoreInjectionConditionForm : Form
    {
        private readonly InjectionQueryControl m_QueryControl;
        private readonly Button m_ButtonOk;

        public MoreInjectionConditionForm(IInjectionQueryDataModel injectionQuery, RuleType ruleType, IList<IInjection> injections)
        {
            InjectionQuery = Copy(injectionQuery);
            if (injections != null)
            {
                InjectionQuery.QueryDataSource = new InjectionReportingList(injections);
            }

            Text = Properties.Resources.SetupCondition_MoreConditions;
            Icon = Icon.FromHandle(Properties.Resources.MoreConditions_16x16.GetHicon());
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Size = new Size(560, 320);

            m_QueryControl = new InjectionQueryControl { Dock = DockStyle.Fill, DefaultRuleType = ruleType };
            m_QueryControl.QueryModel = InjectionQuery;
            m_QueryControl.QueryChanged += (sender, e) => m_ButtonOk.Enabled = m_QueryControl.IsValidated;

            m_ButtonOk = new Button { Text = Properties.Resources.OK, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttonCancel = new Button { Text = Properties.Resources.Cancel, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(m_ButtonOk);
            Controls.Add(m_QueryControl);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>The query as edited.</summary>
        public IInjectionQueryDataModel InjectionQuery { get; private set; }

        /// <summary>A copy of the query (through its stored form), so that Cancel leaves the given one as it was; an empty query for none.</summary>
        private static IInjectionQueryDataModel Copy(IInjectionQueryDataModel injectionQuery)
        {
            if (injectionQuery == null)
            {
                return new InjectionQueryDataModel();
            }
            IInjectionQueryDataModel quickSearch;
            IInjectionQueryDataModel copy;
            InjectionQueryDataModel.LoadInjectionQueryFromXml(InjectionQueryDataModel.SaveInjectionQueryToXml(injectionQuery, injectionQuery), out quickSearch, out copy);
            if (copy != null)
            {
                copy.AllowFormulaValues = injectionQuery.AllowFormulaValues;
            }
            return copy ?? new InjectionQueryDataModel();
        }
    }
}
