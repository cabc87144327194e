/*
 * Lets a user bind each macro used by a panel item to a device, and shows how each macro currently
 * resolves. The static entry points do the work in order. They merge the macros defined on the
 * panels, where the first panel to define a key wins. They collect every "$macro.property"
 * reference from the panel item's XML. They classify each macro by running its XPath definition
 * against the symbol document. The form then lays out one grid row per macro from the resulting
 * states, and reads the user's combo choices back as "//Device[@Name='x']" definitions, which are
 * merged into every panel. A static per-item flag, set when OK is clicked, lets ResolveMacros skip
 * the dialog on later calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Provides a form to assign device macros. Used internally.
    /// </summary>
    public class AssignMacrosForm:Form
        {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignMacrosForm"/> class for the component designer.
        /// </summary>
        protected AssignMacrosForm()
            {
            // Creates the designer-built controls; the parameterized constructor chains here so
            // the grid, tooltip and checkbox exist before OnLoad fills them.
            InitializeComponent();
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignMacrosForm"/> class.
        /// </summary>
        /// <param name="definedMacros">The defined macros.</param>
        /// <param name="macroStates">The macro states.</param>
        /// <param name="panelItemId"></param>
        /// <exception cref="ArgumentNullException"></exception>
        protected AssignMacrosForm(PanelMacrosDictionary definedMacros, Dictionary<string, ResolveResult> macroStates, Guid panelItemId):this()
            {
            // Both dictionaries are read in OnLoad and in the fill methods, so they are rejected
            // here rather than failing later while rows are built; the Guid is a value type and
            // needs no check.
            if (definedMacros == null)
                {
                throw new ArgumentNullException("definedMacros");
                }
            if (macroStates == null)
                {
                throw new ArgumentNullException("macroStates");
                }
            // The dictionaries are kept by reference, not copied.
            DefinedMacros = definedMacros;
            MacroStates = macroStates;
            PanelItemId = panelItemId;
            }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Gets a value indicating if the given panel item should be hidden in the macro assignment form by default.
        /// </summary>
        /// <param name="panelItemId"></param>
        /// <returns><see langword="true"/> if the form should be hidden per default</returns>
        public static bool IsHiddenByDefault(Guid panelItemId)
            {
            // ContainsKey guards the indexer, so an item that was never stored reads as false
            // instead of throwing KeyNotFoundException.
            return s_AssignmentFormHiddenByDefault.ContainsKey(panelItemId) && s_AssignmentFormHiddenByDefault[panelItemId];
            }

        /// <summary>
        /// Sets a value indicating if the given panel item should be hidden in the macro assignment form by default.
        /// </summary>
        /// <param name="panelItemId"></param>
        /// <param name="hidden"></param>
        public static void SetHiddenByDefault(Guid panelItemId, bool hidden)
            {
            // The indexer adds a new entry or overwrites an old one. The dictionary is static, so
            // the flag is shared by every form for the life of the process.
            s_AssignmentFormHiddenByDefault[panelItemId] = hidden;
            }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
            {
            // The base call raises the Load event before the grid is built.
            base.OnLoad(e);

            // Layout is suspended while dozens of controls are added and resumed once at the end,
            // so the grid recomputes its layout only once.
            m_TableLayoutPanel.SuspendLayout();
            // Row 0 is the header and each macro gets one row after it. For example, 3 macros give
            // RowCount 4, with macro rows 1 to 3 mapping to indexes 0 to 2. An empty MacroStates
            // leaves only the header row, and the loop below does not run.
            m_TableLayoutPanel.RowCount = MacroStates.Count() + 1;
            // Designer row styles are dropped so that style i lines up with row i: first the
            // AutoSize header, then one Absolute style per macro added in the loop.
            m_TableLayoutPanel.RowStyles.Clear();
            m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            var labelMacroName = new Label {Text = Properties.Resources.MacroName};
            m_TableLayoutPanel.Controls.Add(labelMacroName, 0, 0);

            var labelMacroResult = new Label {Text = Properties.Resources.MacroResult};
            m_TableLayoutPanel.Controls.Add(labelMacroResult, 1, 0);

            var labelMacroOverride = new Label {AutoSize = true, Text = Properties.Resources.MacroOverride};
            m_TableLayoutPanel.Controls.Add(labelMacroOverride, 2, 0);

            // A throwaway TextBox supplies the default text box font height. If that height is 13,
            // rowHeight is 15 and each macro row is 45 pixels, tall enough for the multiline
            // result text.
            int rowHeight = (new TextBox()).Font.Height + 2;

            for (int row = 1; row < m_TableLayoutPanel.RowCount; row++)
                {
                int macroIndex = row - 1;

                // Keys and Values of an unchanged Dictionary enumerate in the same order, so
                // ElementAt on each with the same index yields a matching name and state.
                var resolveResult = MacroStates.Values.ElementAt(macroIndex);

                m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 3 * rowHeight));

                var macroName = new Label {AutoSize = true, Text = MacroStates.Keys.ElementAt(macroIndex)};
                // Hovering the macro name shows the distinct, sorted property names that
                // GetMacroStates stored for it.
                m_ToolTip.SetToolTip(macroName, string.Format(Properties.Resources.ExpectedProperties, resolveResult.ExpectedProperties.ToDelimitedString()));
                // Column 0 must hold the Label, because GetMacroNameLabel reads the macro name
                // back from this cell when MacroDefinitions is built.
                m_TableLayoutPanel.Controls.Add(macroName, 0, row);

                var resultPanel = CreateSubPanel();
                FillResultPanel(macroIndex,resultPanel);
                m_TableLayoutPanel.Controls.Add(resultPanel, 1, row);

                var overridePanel = CreateSubPanel();
                // Column 2 must hold this sub panel with the combo in its column 1, because
                // GetOverrideComboBox looks the combo up by those positions.
                FillOverridePanel(macroIndex, overridePanel);
                m_TableLayoutPanel.Controls.Add(overridePanel, 2, row);
                }

            m_TableLayoutPanel.ResumeLayout(true);

            // The checkbox starts from the stored flag; it is written back only by OnOk.
            m_CheckBoxHideInFuture.Checked = IsHiddenByDefault(PanelItemId);
            }
        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a sub panel for a cell of the given row, having two columns.
        /// </summary>
        /// <returns>The sub panel.</returns>
        private TableLayoutPanel CreateSubPanel()
            {
            // Column 0 sizes to its icon and column 1 takes the rest of the width, so the text box
            // or combo fills whatever the cell allows.
            return new TableLayoutPanel
                     {
                         RowCount = 1,
                         ColumnCount = 2,
                         ColumnStyles = { new ColumnStyle(SizeType.AutoSize), new ColumnStyle(SizeType.Percent, 100) },
                         RowStyles = { new RowStyle(SizeType.AutoSize) },
                         Dock = DockStyle.Fill
                     };
            }

        /// <summary>
        /// Fills the result panel.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="resultPanel">The result panel.</param>
        private void FillResultPanel(int index, TableLayoutPanel resultPanel)
            {
            // The index is 0-based (grid row minus one), matching the ElementAt order used in
            // OnLoad.
            var resolveResult = MacroStates.Values.ElementAt(index);

            var resultTextBox = new TextBox {Dock = DockStyle.Fill, Multiline = true, ReadOnly = true};

            // The icon starts as the error image; only the Flawed and Resolved cases replace it,
            // so Ambiguous, Undefined, Unresolved and any other value show the error icon.
            var resultIcon = new PictureBox {Size = Properties.Resources.Error_16x16.Size, Image = Properties.Resources.Error_16x16};

            switch (resolveResult.Resolution)
                {
                case MacroResolution.Ambiguous:
                    resultTextBox.Text = Properties.Resources.MacroAmbiguous;
                    break;
                case MacroResolution.Flawed:
                    resultIcon.Image = Properties.Resources.Warning_16x16;
                    // ResolvedDeviceName is set only for a single XPath match, which is the only
                    // way GetMacroStates produces Flawed or Resolved; FixupDefinedMacros can also
                    // set Flawed without setting a name.
                    resultTextBox.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MacroFlawed, resolveResult.ResolvedDeviceName);
                    break;
                case MacroResolution.Resolved:
                    resultIcon.Image = Properties.Resources.Check_16x16;
                    resultTextBox.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MacroResolved, resolveResult.ResolvedDeviceName);
                    break;
                case MacroResolution.Undefined:
                    resultTextBox.Text = Properties.Resources.MacroUndefined;
                    break;
                case MacroResolution.Unresolved:
                    resultTextBox.Text = Properties.Resources.MacroUnresolved;
                    break;
                default:
                    resultTextBox.Text = Properties.Resources.MacroUnknown;
                    break;
                    }

            // The icon tooltip repeats the text box text so the result can still be read when the
            // text box is narrow.
            m_ToolTip.SetToolTip(resultIcon, resultTextBox.Text);
            resultPanel.Controls.Add(resultIcon, 0, 0);
            resultPanel.Controls.Add(resultTextBox, 1, 0);
            }

        /// <summary>
        /// Fills the override panel.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="overridePanel">The override panel.</param>
        private void FillOverridePanel(int index, TableLayoutPanel overridePanel)
            {
            // The icon reports what the user can choose from: full-support devices take
            // precedence, then partial ones, and with neither the error image is shown.
            var resolveResult = MacroStates.Values.ElementAt(index);

            // Only the size is set here; each branch below assigns the image explicitly.
            var availableIcon = new PictureBox {Size = Properties.Resources.Error_16x16.Size};

            if (resolveResult.FullSupportDeviceNames.Any())
                {
                availableIcon.Image = Properties.Resources.Check_16x16;
                m_ToolTip.SetToolTip(availableIcon, Properties.Resources.MacroFullSupportDevicesAvailable);
                }
            else if (resolveResult.PartialSupportDeviceNames.Any())
                {
                availableIcon.Image = Properties.Resources.Warning_16x16;
                m_ToolTip.SetToolTip(availableIcon, Properties.Resources.MacroPartialSupportDevicesAvailable);
                }
            else
                {
                availableIcon.Image = Properties.Resources.Error_16x16;
                m_ToolTip.SetToolTip(availableIcon, Properties.Resources.MacroNoSupportDevicesAvailable);
                }

            // DropDownList stops free text, so a selection is always one of the listed device
            // names or nothing.
            var overrideCombo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill};
            // FillComboList fills the list and preselects the device from the existing definition.
            FillComboList(index,overrideCombo);

            overridePanel.Controls.Add(availableIcon, 0, 0);
            overridePanel.Controls.Add(overrideCombo, 1, 0);

            }

        /// <summary>
        /// Fills the combo list.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="combo">The combo.</param>
        private void FillComboList(int row,ComboBox combo)
           {
           // Clearing makes the method safe to run again on the same combo.
           combo.Items.Clear();

           // The parameter is the 0-based macro index, not a grid row, despite its name.
           var resolveResult = MacroStates.Values.ElementAt(row);

           // Only one tier is offered. Full-support devices are listed when there are any;
           // otherwise partial ones are listed; with neither the combo stays empty and
           // MacroDefinitions skips it.
           if (resolveResult.FullSupportDeviceNames.Any())
               {
               combo.Items.AddRange(resolveResult.FullSupportDeviceNames.ToArray());
               }
           else if (resolveResult.PartialSupportDeviceNames.Any())
               {
               combo.Items.AddRange(resolveResult.PartialSupportDeviceNames.ToArray());
               }
   
           // -1 means no selection; it stays when the macro is undefined or its definition holds
           // no Name='...' part.
           int index = -1;
           string macro = MacroStates.Keys.ElementAt(row);
           if (DefinedMacros.ContainsKey(macro))
               {
               // The lazy group takes the text between Name=' and the next quote, so
               // "//Device[@Name='Pump']" yields "Pump". A device that is not in the offered tier
               // is not found, and the combo stays unselected.
               var regex = new Regex("Name='(?<name>.*?)'");

               var match = regex.Match(DefinedMacros[macro]);
               if(match.Success)
                   {
                  // FindStringExact returns the first item whose text equals the name, ignoring
                  // case, or -1 if none does.
                  index = combo.FindStringExact(match.Groups["name"].Value);
                   }
               }

           // Setting -1 clears any selection, which is valid for a ComboBox.
           combo.SelectedIndex = index;
           }

  

        /// <summary>
        /// Gets the macro definitions.
        /// </summary>
        /// <value>The macro definitions.</value>
        public IDictionary<string, string> MacroDefinitions
            {
            // Walks the macro rows (grid rows 1 and up) and builds a definition only for rows
            // where the user has a selection. A selected "Pump" for macro "P1" gives P1 ->
            // "//Device[@Name='Pump']". Unselected macros are left out, so callers that merge the
            // result keep those macros' existing definitions.
            get
                {
                var result = new Dictionary<string, string>();

                for (int row = 1; row < m_TableLayoutPanel.RowCount; row++)
                    {
                    var combo = GetOverrideComboBox(row);

                    //ignore empty combos
                    if ((combo == null) || (combo.Items.Count <= 0) || (combo.SelectedIndex == -1))
                        {
                        continue;
                        }

                    var macroLabel = GetMacroNameLabel(row);
                    if (macroLabel == null)
                        {
                        continue;
                        }

                    string definition = string.Format(CultureInfo.InvariantCulture, "//Device[@Name='{0}']", combo.SelectedItem.ToString());
                    // Add cannot meet a duplicate, because the labels carry the keys of
                    // MacroStates.
                    result.Add(macroLabel.Text, definition);
                    }

                return result;
                }
            }

        /// <summary>
        /// Gets the override combo box.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        private ComboBox GetOverrideComboBox(int row)
            {
            // Column 2 of the macro row holds the sub panel built by FillOverridePanel; its cell
            // (1, 0) holds the combo.
            var overridePanel = m_TableLayoutPanel.GetControlFromPosition(2, row) as TableLayoutPanel;

            var overrideCombo = overridePanel.GetControlFromPosition(1, 0) as ComboBox;
            return overrideCombo;
            }

        /// <summary>
        /// Gets the macro name label.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        private Label GetMacroNameLabel(int row)
            {
            // The 'as' cast returns null when the cell holds no Label, and MacroDefinitions skips
            // such rows.
            var macroLabel = m_TableLayoutPanel.GetControlFromPosition(0, row) as Label;
            return macroLabel;
            }

        #endregion //Private Methods

        #region Private properties

        /// <summary>
        /// Gets or sets the PanelItemId.
        /// </summary>
        /// <value>the PanelItemId</value>
        protected Guid PanelItemId { get; set; }


        /// <summary>
        /// Gets or sets the defined macros.
        /// </summary>
        /// <value>The defined macros.</value>
        protected PanelMacrosDictionary DefinedMacros { get; set; }

        /// <summary>
        /// Gets or sets the states of the macros.
        /// </summary>
        /// <value>The states of the macros.</value>
        protected Dictionary<string, ResolveResult> MacroStates { get; set; }

        #endregion //Private Properties

        #region Public Static Methods

        /// <summary>
        /// Overrides the panel macros.
        /// </summary>
        /// <param name="panel">the panel to override macros in.</param>
        /// <param name="macroDefinitions">The macro definitions, mapping the macro name to the new definition.</param>
        public static void OverridePanelMacros(ControlPanel panel, IDictionary<string, string> macroDefinitions)
            {
            if (panel == null)
                {
                throw new ArgumentNullException("panel");
                }
            if (macroDefinitions == null)
                {
                throw new ArgumentNullException("macroDefinitions");
                }

            // A new dictionary is built from the panel's current macros and assigned back through
            // the setter, so the panel's own dictionary is not changed in place.
            PanelMacrosDictionary dictionary = new PanelMacrosDictionary(panel.Macros);

            foreach (var item in macroDefinitions)
                {
                // The indexer overwrites existing keys and adds new ones; macros that are absent
                // from macroDefinitions keep their current definitions.
                dictionary[item.Key] = item.Value;
                }

            panel.Macros = dictionary;
            }
        /// <summary>
        /// Always shows the dialog, with no automatic fixups. On OK the user's selections are
        /// merged into every panel and true is returned; on Cancel no panel is touched and false is
        /// returned.
        /// </summary>
        public static bool ShowAssignmentDialog(IPanelItem panelItem, IEnumerable<ControlPanel> panels, XPathNavigator symbolNavigator)
            {
            if (panelItem == null)
                {
                throw new ArgumentNullException("panelItem");
                }

            if (panels == null)
                {
                throw new ArgumentNullException("panel");
                }
            if (symbolNavigator == null)
                {
                throw new ArgumentNullException("symbolNavigator");
                }

            // At least one panel is required, because the first panel owns the dialog below.
            if(!panels.Any())
                {
                throw new InvalidOperationException();
                }
            // The three steps depend on each other in this order: defined macros and used macros
            // both feed the state computation.
            PanelMacrosDictionary definedMacros = GetDefinedMacros(panels);

            Dictionary<string, List<string>> usedMacros = GetUsedMacros(panelItem);

            Dictionary<string, ResolveResult> macroStates = GetMacroStates(definedMacros, usedMacros, symbolNavigator);

            using (var form = new AssignMacrosForm(definedMacros, macroStates, panelItem.Id))
                {
                // The first panel is passed as owner, so the dialog is modal over it.
                if (form.ShowDialog(panels.First()) == DialogResult.OK)
                    {
                    foreach (var panel in panels)
                        {
                        // MacroDefinitions is read from the closed form on each pass; it rebuilds
                        // the same dictionary from the still-existing controls until the using
                        // block disposes the form.
                        OverridePanelMacros(panel, form.MacroDefinitions);
                        }
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Resolves automatically where the choice is unique, and asks the user only for what
        /// remains. It returns true when any panel's macros were rewritten.
        /// </summary>
        public static bool ResolveMacros(IPanelItem panelItem, IEnumerable<ControlPanel> panels, XPathNavigator symbolNavigator)
            {
            if (panelItem == null)
                {
                throw new ArgumentNullException("panelItem");
                }

            if (panels == null)
                {
                throw new ArgumentNullException("panel");
                }
            if (symbolNavigator == null)
                {
                throw new ArgumentNullException("symbolNavigator");
                }

            if(!panels.Any())
                {
                throw new InvalidOperationException();
                }

            PanelMacrosDictionary definedMacros = GetDefinedMacros(panels);
            Dictionary<string, List<string>> usedMacros = GetUsedMacros(panelItem);
            Dictionary<string, ResolveResult> macroStates = GetMacroStates(definedMacros, usedMacros, symbolNavigator);
            // FixupDefinedMacros updates definedMacros and the ResolveResult objects in place, so
            // the check and form below see the fixed states and the preselected devices.
            bool changed = FixupDefinedMacros(definedMacros, macroStates);

            // If the user chose to hide this item's dialog, only the automatic fixups are applied.
            if (!IsHiddenByDefault(panelItem.Id))
                {
                // Flawed also counts as unresolved here, so a macro bound to a partial-support
                // device still brings up the dialog.
                if (macroStates.Any(pair => pair.Value.Resolution != MacroResolution.Resolved))
                    {
                    using (var form = new AssignMacrosForm(definedMacros, macroStates, panelItem.Id))
                        {
                        if (form.ShowDialog(panels.First()) == DialogResult.OK)
                            {
                            // Only the user's selections are kept. Macros without a selection are
                            // left to the merge in OverridePanelMacros, which keeps each panel's
                            // existing value for them.
                            definedMacros = new PanelMacrosDictionary(form.MacroDefinitions);
                            changed = true;
                            }
                        }
                    }
                }

            // Fixups are written even if the dialog was skipped or cancelled. With no fixups and
            // no OK, the panels are left as they were.
            if (changed)
                {
                foreach (var panel in panels)
                    {
                    OverridePanelMacros(panel, definedMacros);
                    }
                }

            return changed;
            }

        /// <summary>
        /// Fixups the defined macros, i.e. applies fully or partially resolved devices when then combination resolution, supportedness does not lead to 'resolved'.
        /// </summary>
        /// <param name="definedMacros">The defined macros.</param>
        /// <param name="macroStates">The macro states.</param>
        private static bool FixupDefinedMacros(PanelMacrosDictionary definedMacros, Dictionary<string, ResolveResult> macroStates)
            {
            bool changed = false;
            foreach (var pair in macroStates)
                {
                string name = pair.Key;
                ResolveResult state = pair.Value;
                // Only Undefined, Unresolved and Ambiguous macros are touched; a macro that
                // already hits exactly one device is never rebound.
                if ((state.Resolution != MacroResolution.Resolved) && (state.Resolution != MacroResolution.Flawed))
                    {
                    // A unique candidate is applied without asking. One full-support device gives
                    // Resolved; otherwise one partial-support device gives Flawed. With two or
                    // more full-support devices nothing is changed, even if exactly one partial
                    // device exists, and the user must choose.
                    if (state.FullSupportDeviceNames.Count == 1)
                        {
                        // The definition has the same XPath form that MacroDefinitions produces,
                        // so FillComboList can later find the name again.
                        definedMacros[name] = string.Format(CultureInfo.InvariantCulture, "//Device[@Name='{0}']", state.FullSupportDeviceNames.First());
                        state.Resolution = MacroResolution.Resolved;
                        changed = true;
                        }
                    else if (state.PartialSupportDeviceNames.Count == 1)
                        {
                        definedMacros[name] = string.Format(CultureInfo.InvariantCulture, "//Device[@Name='{0}']", state.PartialSupportDeviceNames.First());
                        state.Resolution = MacroResolution.Flawed;
                        changed = true;
                        }
                    }
                }
            return changed;
            }

       /// <summary>
        /// Gets the defined macros.
        /// </summary>
        /// <param name="panels">The panels.</param>
        /// <returns></returns>
        private static PanelMacrosDictionary GetDefinedMacros(IEnumerable<ControlPanel> panels)
            {
            // Macros are merged across panels. If two panels both define "P1", the value from the
            // earlier panel in enumeration order is kept and later ones are ignored.
            var result = new PanelMacrosDictionary();
            foreach (var panel in panels)
                {
                foreach (var macro in panel.Macros)
                    {
                    if (!result.ContainsKey(macro.Key))
                        {
                        result.Add(macro.Key, macro.Value);
                        }
                    }
                }
            return result;
            }

        /// <summary>
        /// Gets the state of the macros.
        /// </summary>
        /// <param name="definedMacros">The defined macros.</param>
        /// <param name="usedMacros">The used macros.</param>
        /// <param name="symbolNavigator">The symbol navigator.</param>
        /// <returns></returns>
        private static Dictionary<string, ResolveResult> GetMacroStates(PanelMacrosDictionary definedMacros, Dictionary<string, List<string>> usedMacros, XPathNavigator symbolNavigator)
            {
            var result = new Dictionary<string, ResolveResult>();
            foreach (var used in usedMacros)
                {
                // Properties are deduplicated and sorted, so references like [Flow, Flow, Duty]
                // become [Duty, Flow] for both the device check and the tooltip.
                List<string> properties = used.Value.Distinct().OrderBy(item=>item).ToList();

                // Fresh lists for each macro; ResolveResult copies their contents into its own
                // lists.
                var fullSupport = new List<string>();
                var someSupport = new List<string>();
                
                GetMacroCandidateDeviceNames(symbolNavigator, properties, fullSupport, someSupport);

  
                string macro = used.Key;
                // The resolution comes from the definition alone, while the candidate lists come
                // from the properties, so a macro can be Unresolved and still have candidates.
                if (!definedMacros.ContainsKey(macro))
                    {
                    result[macro] = new ResolveResult(MacroResolution.Undefined, fullSupport, someSupport, properties);
                    }
                else
                    {
                    string definition = definedMacros[macro];
                    // The definition is evaluated as an XPath expression against the symbol
                    // document; a malformed expression makes Select throw an XPathException.
                    var nodes = symbolNavigator.Select(definition);

                    // The number of matched nodes decides the state: 0 gives Unresolved, 2 or more
                    // give Ambiguous, and exactly 1 gives Resolved or Flawed.
                    int count = nodes.Count;
                    if (count < 1)
                        {
                        result[macro] = new ResolveResult(MacroResolution.Unresolved, fullSupport, someSupport, properties);
                        }
                    else if (count > 1)
                        {
                        result[macro] = new ResolveResult(MacroResolution.Ambiguous, fullSupport, someSupport, properties);
                        }
                    else
                        {
                        // GetAttribute returns an empty string when the matched node has no Name
                        // attribute.
                        string deviceName = nodes.OfType<XPathNavigator>().First().GetAttribute("Name", string.Empty);
                        result[macro] = new ResolveResult(MacroResolution.Resolved, fullSupport, someSupport, properties);
                        result[macro].ResolvedDeviceName = deviceName;
                        // A single match that does not support every referenced property is
                        // downgraded to Flawed; a device in the partial list lands here too.
                        if (!fullSupport.Contains(deviceName))
                            {
                            result[macro].Resolution = MacroResolution.Flawed;
                            }
                        }
                    }
                }
            return result;
            }

        /// <summary>
        /// Gets the names of all devices.
        /// </summary>
        /// <param name="symbolNavigator">The symbol navigator.</param>
        /// <returns></returns>
        private static List<string> GetAllDeviceNames(XPathNavigator symbolNavigator)
            {
            // Every Device element anywhere in the symbol document is included, in document order;
            // a device without a Name attribute yields an empty string.
            var result = symbolNavigator.Select("//Device");

            return new List<string>(result.OfType<XPathNavigator>().Select(node => node.GetAttribute("Name", string.Empty)));
            }

        /// <summary>
        /// Gets the candidate device names.
        /// </summary>
        /// <param name="symbolNavigator">The symbol navigator.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="fullSupport">Receives the devices supporting all properties.</param>
        /// <param name="partialSupport">Receives the devices supporting some of the properties.</param>
        private static void GetMacroCandidateDeviceNames(XPathNavigator symbolNavigator, List<string> properties, List<string> fullSupport, List<string> partialSupport)
            {
            // Each Device element is checked against every property. A device matching all of them
            // goes to fullSupport, one matching some goes to partialSupport, and one matching none
            // goes to neither list. With properties [Flow, Pressure], a device exposing only Flow
            // is partial. An empty property list leaves allSupported true, so every device would
            // count as full support.
            var result = symbolNavigator.Select("//Device");

            foreach (var node in result.OfType<XPathNavigator>())
                {
                bool allSupported = true;
                bool anySupported = false;

                foreach (var property in properties)
                    {
                    // A property counts as known when the device has a direct child Property or
                    // Struct element with that Name.
                    if (IsKnownProperty(node, property) || IsKnownStruct(node, property))
                        {
                        anySupported = true;
                        }
                    else
                        {
                        allSupported = false;
                        }
                    }
                if (allSupported)
                    {
                    fullSupport.Add(node.GetAttribute("Name", string.Empty));
                    }
                else if (anySupported)
                    {
                    partialSupport.Add(node.GetAttribute("Name", string.Empty));
                    }
                }
            }

        /// <summary>
        /// Determines whether [is known property] [the specified doc].
        /// </summary>
        /// <param name="nav">The nav.</param>
        /// <param name="property">The property.</param>
        /// <returns>
        /// 	<c>true</c> if [is known property] [the specified doc]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsKnownProperty(XPathNavigator nav, string property)
            {
            // The path is relative, so it searches only direct children of the given device node.
            string path = string.Format(CultureInfo.InvariantCulture, "Property[@Name='{0}']", property);
            return nav.SelectSingleNode(path) != null;
            }

        /// <summary>
        /// Determines whether [is known struct] [the specified nav].
        /// </summary>
        /// <param name="nav">The nav.</param>
        /// <param name="property">The property.</param>
        /// <returns>
        /// 	<c>true</c> if [is known struct] [the specified nav]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsKnownStruct(XPathNavigator nav, string property)
            {
            string path = string.Format(CultureInfo.InvariantCulture, "Struct[@Name='{0}']", property);
            return nav.SelectSingleNode(path) != null;
            }


        /// <summary>
        /// Gets the used macros.
        /// </summary>
        /// <param name="panelItem">The panel item.</param>
        /// <returns></returns>
        private static Dictionary<string, List<string>> GetUsedMacros(IPanelItem panelItem)
            {
            var result = new Dictionary<string, List<string>>();

            // Gets the XML document for the panel item from PanelStorage.
            XmlDocument document = PanelStorage.GetControlPanelXmlDoc(panelItem);

            // Selects every element whose value attribute contains '$', the only places this
            // method looks for macro references.
            XmlNodeList nodes = document.SelectNodes("//descendant::*[contains(@value, '$')]");

            foreach (XmlNode node in nodes.OfType<XmlNode>())
                {
                // The attribute exists, because the XPath predicate above required it.
                string value = node.Attributes["value"].Value;
                // Only "$name.property" forms are found; a bare "$name" without a dot and property
                // is not collected, so such a macro does not appear in the form.
                var matches = s_MacroSearchWithProperty.Matches(value);

                foreach (Match match in matches.OfType<Match>())
                    {
                    string macro = match.Groups["macro"].Value;
                    
                    // References are grouped by macro name, with duplicate properties kept. For
                    // example, "$Pump.Flow * $Pump.Flow" gives Pump -> [Flow, Flow];
                    // GetMacroStates removes the duplicates.
                    if (!result.ContainsKey(macro))
                        {
                        result.Add(macro, new List<string>());
                        }
                    result[macro].Add(match.Groups["property"].Value);
                    }
                }
            return result;
            }
        #endregion //Public Methods

        #region Private members

        /// <summary>
        /// The macro name is '$', one character that is not a digit, then any letters, digits,
        /// underscores or hyphens; this pattern stops after the name.
        /// </summary>
        private static readonly Regex s_MacroSearch = new Regex(@"\$(?<macro>[^0-9]([a-zA-Z]|\d|_|-)*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Same macro name as the pattern above, followed by a dot and a property group with the
        /// same character set; the property may be empty, so "$Pump." yields macro "Pump" with
        /// property "".
        /// </summary>
        private static readonly Regex s_MacroSearchWithProperty = new Regex(@"\$(?<macro>[^0-9]([a-zA-Z]|\d|_|-)*)\.(?<property>([a-zA-Z]|\d|_|-)*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);


        /// <summary>
        /// Keyed by panel item Id; it is static, so it holds one flag per item for all forms in the
        /// process.
        /// </summary>
        private static readonly Dictionary<Guid, bool> s_AssignmentFormHiddenByDefault = new Dictionary<Guid, bool>();

        /// <summary>
        /// Owns the tooltip and the background panel created with it, and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Mivotor.Common.Controls.FormBackgroundPanel m_FormBackgroundPanel;
        private TableLayoutPanel m_TableLayoutPanel;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonCancel;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonOk;
        private CheckBox m_CheckBoxHideInFuture;
        private Label m_LabelMacroName;
        private ToolTip m_ToolTip;

        /// <summary>
        /// A (sort of) match result.
        /// </summary>
        protected class ResolveResult
            {
            /// <summary>
            /// Initializes a new instance of the <see cref="ResolveResult"/> class.
            /// </summary>
            /// <param name="resolution">The match.</param>
            public ResolveResult(MacroResolution resolution)
                : this(resolution, Enumerable.Empty<string>(), Enumerable.Empty<string>(), Enumerable.Empty<string>())
                {
                }

            /// <summary>
            /// Initializes a new instance of the <see cref="ResolveResult"/> class.
            /// </summary>
            /// <param name="resolution">The match.</param>
            /// <param name="fullSupportDeviceNames">The candidate device names.</param>
            /// <param name="partialSupportDeviceNames">The candidate device names.</param>
            /// <param name="expectedProperties">The expected properties.</param>
            public ResolveResult(MacroResolution resolution, IEnumerable<string> fullSupportDeviceNames, IEnumerable<string> partialSupportDeviceNames, IEnumerable<string> expectedProperties)
                {
                Resolution = resolution;
                FullSupportDeviceNames.AddRange(fullSupportDeviceNames);
                PartialSupportDeviceNames.AddRange(partialSupportDeviceNames);
                ExpectedProperties.AddRange(expectedProperties);
                }

            #region Public properties

            /// <summary>
            /// Gets or sets the resolve match.
            /// </summary>
            /// <value>The resolve match.</value>
            public MacroResolution Resolution { get; set; }

            /// <summary>
            /// Gets or sets the name of the resolved device.
            /// </summary>
            /// <value>The name of the  resolved device.</value>
            public string ResolvedDeviceName { get; set; }

            /// <summary>
            /// The candidate lists are created when the field is declared, so AddRange in the
            /// constructor always has a list to fill; callers get the list itself and can change
            /// it.
            /// </summary>
            private List<string> m_FullSupportDeviceNames = new List<string>();

            /// <summary>
            /// Gets the candidate device names supporting all properties required.
            /// </summary>
            /// <value>The candidate device names.</value>
            public List<string> FullSupportDeviceNames
                {
                get
                    {
                    return m_FullSupportDeviceNames;
                    }
                
                }

            private List<string> m_PartialSupportDeviceNames = new List<string>();

            /// <summary>
            /// Gets the candidate device names supporting some of the required properties.
            /// </summary>
            /// <value>The candidate device names.</value>
            public List<string> PartialSupportDeviceNames
                {
                get
                    {
                    return m_PartialSupportDeviceNames;
                    }
                
                }

            /// <summary>
            /// Backs ExpectedProperties, the distinct sorted property names the macro is used with.
            /// </summary>
            private List<string> m_Usages = new List<string>();

            /// <summary>
            /// Gets the properties being used by the macro.
            /// </summary>
            /// <value>The properties being used by the macro.</value>
            public List<string> ExpectedProperties
                {
                get
                    {
                    return m_Usages;
                    }
                }

            #endregion //Public properties
            }

        /// <summary>
        /// The result of resolving a macro.
        /// </summary>
        protected enum MacroResolution
            {
            /// <summary>
            /// The macro is not defined.
            /// </summary>
            Undefined,
            /// <summary>
            /// The macro definition matches no device.
            /// </summary>
            Unresolved,
            /// <summary>
            /// The macro definition matches more than one device.
            /// </summary>
            Ambiguous,
            /// <summary>
            /// The macro cannot be fully resolved. Used devices may be less capeable.
            /// </summary>
            Flawed,
            /// <summary>
            /// The macro is resolved to a device supporting all used properties.
            /// </summary>
            Resolved
            }
        #endregion //Private members


  
        #region OnOk

        private void OnOk(object sender, EventArgs e)
            {
            // Runs when OK is clicked, before the dialog closes with OK. It stores the checkbox
            // state for this item, so later ResolveMacros calls skip or show the dialog; Cancel
            // does not store it.
            s_AssignmentFormHiddenByDefault[PanelItemId] = m_CheckBoxHideInFuture.Checked;
            }
        #endregion
		
        #region Dispose

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose (bool disposing)
            {
            // Disposing the container also disposes the tooltip registered with it.
            if (disposing && components != null)
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }
        #endregion Dispose

        #region Windows Form Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		#pragma warning disable SF1001
		#pragma warning disable VERY0001
        private void InitializeComponent ()
            {
                // The container is created first, because the background panel and the tooltip are
                // constructed with it.
                this.components = new System.ComponentModel.Container ();
                // Reads this form's resources, which ApplyResources below uses for layout and
                // texts.
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignMacrosForm));
                this.m_FormBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(components);
                this.m_CheckBoxHideInFuture = new System.Windows.Forms.CheckBox();
                this.m_LabelMacroName = new System.Windows.Forms.Label();
                this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
                this.m_ButtonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
                this.m_ButtonOk = new Syncfusion.Windows.Forms.ButtonAdv();
                this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
                ((System.ComponentModel.ISupportInitialize)(this.m_FormBackgroundPanel)).BeginInit();
                // Layout is suspended on the panel and on the form while properties are set, then
                // resumed at the end.
                this.m_FormBackgroundPanel.SuspendLayout();
                this.SuspendLayout();

                // 
                // m_FormBackgroundPanel
                // 
                    this.m_FormBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
                    this.m_FormBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
                    this.m_FormBackgroundPanel.Controls.Add(this.m_CheckBoxHideInFuture);
                    this.m_FormBackgroundPanel.Controls.Add(this.m_LabelMacroName);
                    this.m_FormBackgroundPanel.Controls.Add(this.m_TableLayoutPanel);
                    this.m_FormBackgroundPanel.Controls.Add(this.m_ButtonCancel);
                    this.m_FormBackgroundPanel.Controls.Add(this.m_ButtonOk);
                    // Position, size and other localizable settings of the panel come from the
                    // resources.
                    resources.ApplyResources(this.m_FormBackgroundPanel, "m_FormBackgroundPanel");
                    this.m_FormBackgroundPanel.Name = "m_FormBackgroundPanel";
                    this.m_FormBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
                // 
                // m_CheckBoxHideInFuture
                // 
                    resources.ApplyResources(this.m_CheckBoxHideInFuture, "m_CheckBoxHideInFuture");
                    this.m_CheckBoxHideInFuture.BackColor = System.Drawing.Color.Transparent;
                    this.m_CheckBoxHideInFuture.Name = "m_CheckBoxHideInFuture";
                    this.m_CheckBoxHideInFuture.UseVisualStyleBackColor = false;
                // 
                // m_LabelMacroName
                // 
                    this.m_LabelMacroName.BackColor = System.Drawing.Color.Transparent;
                    resources.ApplyResources(this.m_LabelMacroName, "m_LabelMacroName");
                    this.m_LabelMacroName.Name = "m_LabelMacroName";
                // 
                // m_TableLayoutPanel
                // 
                    resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
                    this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
                // 
                // m_ButtonCancel
                // 
                    resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
                    this.m_ButtonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
                    // This DialogResult closes the modal form and makes ShowDialog return Cancel,
                    // so callers apply nothing.
                    this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    this.m_ButtonCancel.Name = "m_ButtonCancel";
                    this.m_ButtonCancel.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
                    this.m_ButtonCancel.UseVisualStyle = true;
                // 
                // m_ButtonOk
                // 
                    resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
                    this.m_ButtonOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
                    // This DialogResult makes ShowDialog return OK, the only result after which
                    // the callers apply MacroDefinitions.
                    this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.m_ButtonOk.Name = "m_ButtonOk";
                    this.m_ButtonOk.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
                    this.m_ButtonOk.UseVisualStyle = true;
                    // Connects OnOk, which stores the hide-in-future choice.
                    this.m_ButtonOk.Click += new System.EventHandler(this.OnOk);
                // 
                // AssignMacrosForm
                // 
                    this.AcceptButton = this.m_ButtonOk;
                    resources.ApplyResources(this, "$this");
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.CancelButton = this.m_ButtonCancel;
                    this.Controls.Add(this.m_FormBackgroundPanel);
                    this.MaximizeBox = false;
                    this.MinimizeBox = false;
                    this.Name = "AssignMacrosForm";
                    this.ShowIcon = false;
                    this.ShowInTaskbar = false;
                ((System.ComponentModel.ISupportInitialize)(this.m_FormBackgroundPanel)).EndInit();
                // Panel layout is resumed without an immediate pass and then performed explicitly
                // once its children are set.
                this.m_FormBackgroundPanel.ResumeLayout(false);
                this.m_FormBackgroundPanel.PerformLayout();
                this.ResumeLayout(false);
            }
		#pragma warning restore SF1001
		#pragma warning restore VERY0001


        #endregion Windows Form Designer Generated Code
    }
}
