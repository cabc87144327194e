// Written from the callers in 038 (the sequence control bar's Command button) and 044 (F8 in the instrument
// navigator): the command dialog of an instrument. It lists the commands of the instrument's symbol table (those of
// the instrument itself and of its devices); the user picks one, fills in its parameters and runs it, through the
// ready check of the command (its findings are shown, and the user may run it despite them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Lists the instrument's command symbols in a tree and runs the one picked. Each command
    /// node's Tag holds its command path and symbol; device nodes carry no Tag, so they can't be
    /// run.
    /// </summary>
    public class InstrumentControllerForm : Form
    {
        /// <summary>
        /// HideSelection off keeps the chosen command highlighted while the user types in the grid
        /// or clicks Execute.
        /// </summary>
        private readonly TreeView m_TreeCommands = new TreeView { Name = "m_TreeCommands", Dock = DockStyle.Left, Width = 240, HideSelection = false };
        private readonly DataGridView m_GridParameters = new DataGridView { Name = "m_GridParameters", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        /// <summary>
        /// Stays disabled until a node with a command Tag is selected (see OnCommandSelected).
        /// </summary>
        private readonly Button m_ButtonExecute = new Button { Name = "m_ButtonExecute", Text = "Execute", AutoSize = true, Enabled = false };
        private readonly Button m_ButtonClose = new Button { Name = "m_ButtonClose", Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };

        public InstrumentControllerForm(IInstrument instrument)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            Instrument = instrument;
            Text = instrument.Name;
            Width = 640;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;

            m_GridParameters.Columns.Add(new DataGridViewTextBoxColumn { Name = "Parameter", HeaderText = "Parameter", ReadOnly = true });
            m_GridParameters.Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", HeaderText = "Value" });
            // RightToLeft flow puts Close, added first, at the right edge, with Execute to its
            // left.
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_ButtonClose);
            buttons.Controls.Add(m_ButtonExecute);
            // The Fill grid is added first, so it gets the space left after the bottom panel and
            // the left tree are docked.
            Controls.Add(m_GridParameters);
            Controls.Add(m_TreeCommands);
            Controls.Add(buttons);
            CancelButton = m_ButtonClose;

            m_TreeCommands.AfterSelect += OnCommandSelected;
            m_ButtonExecute.Click += OnExecuteClick;
            FillCommands();
        }

        public IInstrument Instrument { get; private set; }

        /// <summary>Shows the instrument's command dialog over the owner.</summary>
        public static void ShowCommandDialog(IInstrument instrument, IWin32Window owner)
        {
            // Disposing after the modal dialog returns frees the form and its controls.
            using (var form = new InstrumentControllerForm(instrument))
            {
                form.ShowDialog(owner);
            }
        }

        private void FillCommands()
        {
            ISymbolTable symbolTable = Instrument.SymbolTable;
            // Without a symbol table the tree stays empty, and Execute can never be enabled.
            if (symbolTable == null)
                return;
            // The instrument's own commands stand at the top, each device's below its name.
            foreach (ISymbol symbol in symbolTable.Children.Where(child => child.Type == SymbolType.Command))
                m_TreeCommands.Nodes.Add(new TreeNode(symbol.Name) { Tag = new KeyValuePair<string, ISymbol>(symbol.Name, symbol) });
            foreach (ISymbol device in symbolTable.Devices)
            {
                ISymbol[] commands = device.Children.Where(child => child.Type == SymbolType.Command).ToArray();
                // Devices with no commands get no group node at all.
                if (commands.Length == 0)
                    continue;
                var deviceNode = m_TreeCommands.Nodes.Add(device.Name);
                foreach (ISymbol command in commands)
                {
                    // Device commands are addressed by a dotted path, e.g. device "Pump" and
                    // command "Start" give "Pump.Start"; top-level commands use their bare name.
                    string path = device.Name + "." + command.Name;
                    deviceNode.Nodes.Add(new TreeNode(command.Name) { Tag = new KeyValuePair<string, ISymbol>(path, command) });
                }
            }
        }

        private void OnCommandSelected(object sender, TreeViewEventArgs e)
        {
            m_GridParameters.Rows.Clear();
            // Selecting a device group node clears the grid and disables Execute; only command
            // nodes pass this check.
            m_ButtonExecute.Enabled = e.Node != null && e.Node.Tag is KeyValuePair<string, ISymbol>;
            if (!m_ButtonExecute.Enabled)
                return;
            var command = (KeyValuePair<string, ISymbol>)e.Node.Tag;
            // One row per parameter symbol, with an empty value for the user to fill in.
            foreach (ISymbol parameter in command.Value.Children.Where(child => child.Type == SymbolType.Parameter))
                m_GridParameters.Rows.Add(parameter.Name, string.Empty);
        }

        /// <summary>Runs the selected command with the parameters that have a value.</summary>
        private void OnExecuteClick(object sender, EventArgs e)
        {
            // Commits a value still being edited in a cell; without it the last typed value would
            // be read as empty.
            m_GridParameters.EndEdit();
            TreeNode node = m_TreeCommands.SelectedNode;
            if (node == null || !(node.Tag is KeyValuePair<string, ISymbol>))
                return;
            string path = ((KeyValuePair<string, ISymbol>)node.Tag).Key;
            var parameters = new Dictionary<string, string>();
            foreach (DataGridViewRow row in m_GridParameters.Rows)
            {
                // A null cell becomes an empty string, so untouched rows are skipped. If two rows
                // share a name, the later row's value wins.
                string value = Convert.ToString(row.Cells[1].Value);
                if (!string.IsNullOrEmpty(value))
                    parameters[Convert.ToString(row.Cells[0].Value)] = value;
            }
            // The false call runs the command through its ready check. If that finds Error-level
            // results, they are shown, and choosing Ignore runs the true call instead. The
            // returned DialogResult is not used, so the dialog stays open either way.
            InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
                () => Instrument.ExecuteCommand(path, parameters, false),
                () => Instrument.ExecuteCommand(path, parameters, true));
        }
    }
}
