/*
 * Provides a tool strip combo box of formula presets loaded from report table XML initialization
 * data, with each entry carrying a formula, display text, header and unit. Formula returns the
 * selected entry's formula or, when no entry is selected, the typed text. Setting Formula selects
 * a matching entry or adds one, with notifications suppressed. SelectedFormulaChanged is raised on
 * Enter, on leaving the control and on selection changes, so handlers can see the same formula
 * more than once.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class ToolStripFormulaEditComboBox : ToolStripComboBox
    {
        /// <summary>
        /// The combo box shows ToString, which is Text, while Formula is what gets applied. The
        /// one-argument constructor uses the formula as its text, and Header and Unit stay null
        /// unless the four-argument constructor is used.
        /// </summary>
        public class Item
        {
            private string m_Formula;
            private string m_Text;
            private string m_Header;
            private string m_Unit;

            public Item()
            {
                m_Formula = String.Empty;
                m_Text = String.Empty;
            }

            public Item(string formula)
            {
                m_Formula = formula;
                m_Text = formula;
            }

            public Item(string formula, string text)
            {
                m_Formula = formula;
                m_Text = text;
            }

            public Item(string formula, string text, string header, string unit)
            {
                m_Formula = formula;
                m_Text = text;
                m_Header = header;
                m_Unit = unit;
            }

            public string Text
            {
                get
                {
                    return m_Text;
                }
                set
                {
                    m_Text = value;
                }
            }

            public string Formula
            {
                get
                {
                    return m_Formula;
                }
                set
                {
                    m_Formula = value;
                }
            }

            public string Header
            {
                get
                {
                    return m_Header;
                }
                set
                {
                    m_Header = value;
                }
            }

            public string Unit
            {
                get
                {
                    return m_Unit;
                }
                set
                {
                    m_Unit = value;
                }
            }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// While true, OnSelectedFormulaChanged raises nothing; the Formula setter sets it so that
        /// programmatic selection stays silent.
        /// </summary>
        private bool m_EventsSuspended;

        private event EventHandler m_SelectedFormulaChanged;

        public ToolStripFormulaEditComboBox()
            : base()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Formula
        {
            get
            {
                // Typed text that matches no entry leaves SelectedItem null, so the raw Text is
                // returned as the formula.
                Item item = SelectedItem as Item;

                if (item != null)
                {
                    return item.Formula;
                }
                else
                {
                    return Text;
                }
            }
            set
            {
                // The previous flag is saved and restored in finally, so a nested suspension does
                // not turn notifications back on too early.
                bool eventsSuspended = m_EventsSuspended;

                try
                {
                    m_EventsSuspended = true;

                    // The first entry with an equal formula is selected and nothing is added;
                    // otherwise a new entry whose text is the formula is appended and selected.
                    foreach (Item item in Items)
                    {
                        if (item.Formula == value)
                        {
                            if (SelectedItem != item)
                            {
                                SelectedItem = item;
                            }

                            return;
                        }
                    }

                    Item newItem = new Item(value);
                    Items.Add(newItem);
                    SelectedItem = newItem;
                }
                finally
                {
                    m_EventsSuspended = eventsSuspended;
                }
            }
        }

        [Browsable(false)]
        public string Header
        {
            get
            {
                Item item = SelectedItem as Item;

                if (item != null)
                {
                    return item.Header;
                }

                return null;
            }
        }

        [Browsable(false)]
        public string Unit
        {
            get
            {
                Item item = SelectedItem as Item;

                if (item != null)
                {
                    return item.Unit;
                }

                return null;
            }
        }

        public void FillComboBox(string tableDataId)
        {
            // The list is cleared first, so when the table id has no initialization data the combo
            // box is left empty.
            Items.Clear();

            XmlNode node = ReportTableInitializationData.GetData(tableDataId);

            if (node == null)
            {
                return;
            }

            foreach (XmlNode item in node)
            {
                // Only child elements named "Formula" become entries, read from their value, name,
                // header and unit attributes.
                if (item.Name == "Formula")
                {
                    string value = ReadXmlUtilities.GetString(item, "value");
                    string name = ReadXmlUtilities.GetString(item, "name");
                    string header = ReadXmlUtilities.GetString(item, "header");
                    string unit = ReadXmlUtilities.GetString(item, "unit");

                    if (String.IsNullOrEmpty(header))
                    {
                        // A missing header defaults to the name wrapped in double quotes, so the
                        // name Area gives the header "Area" including the quotes.
                        header = '"' + name + '"';
                    }

                    Item formula = new Item(value, name, header, unit);

                    Items.Add(formula);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter raises the notification before the base key handling runs.
                OnSelectedFormulaChanged(EventArgs.Empty);
            }

            base.OnKeyDown(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            OnSelectedFormulaChanged(EventArgs.Empty);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            OnSelectedFormulaChanged(EventArgs.Empty);
        }

        public event EventHandler SelectedFormulaChanged
        {
            add { m_SelectedFormulaChanged += value; }
            remove { m_SelectedFormulaChanged -= value; }
        }

        /// <summary>
        /// Does nothing while notifications are suspended or when no handler is attached.
        /// </summary>
        protected virtual void OnSelectedFormulaChanged(EventArgs e)
        {
            if (m_EventsSuspended)
            {
                return;
            }

            if (m_SelectedFormulaChanged != null)
            {
                m_SelectedFormulaChanged(this, e);
            }
        }
    }
}
