/*
 * Shows a checkbox tree for choosing which injections a setup condition covers, and converts
 * between the checked nodes and a SetupCondition value. Each node is identified by its Tag string;
 * the constants below repeat those tags and also serve as image keys. Setting Value writes the
 * condition into the checkboxes with event handling switched off. When the user checks a node,
 * AfterCheck reads every node back, keeps injection types, position conditions and more conditions
 * from being combined, assigns the result to Value and raises ValueChanged. Selecting the
 * more-conditions node opens a query dialog over InjectionList, and its result takes the same path
 * through Value and ValueChanged.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal partial class SetupConditionDropDownControl : UserControl
    {
        /// <summary>
        /// Each constant must equal a Tag set in InitializeComponent; every lookup in this class
        /// compares node.Tag against these strings, so a node whose tag matches none of them is
        /// never read or written.
        /// </summary>
        private const string NodeEachInjection = "EACH_INJECTION";
        private const string NodeBlank = "BLANK";
        private const string NodeMatrix = "MATRIX";
        private const string NodeSpiked = "SPIKED";
        private const string NodeUnspiked = "UNSPIKED";
        private const string NodeValidate = "VALIDATE";
        private const string NodeUnknown = "UNKNOWN";
        private const string NodeStandard = "STANDARD";
        private const string NodeFirstInjection = "FIRST_INJECTION";
        private const string NodeLastInjection = "LAST_INJECTION";
        private const string NodeLastInjectionOfStandards = "LAST_INJECTION_OF_STANDARDS";
        private const string NodeMoreConditions = "MORE_CONDITIONS";

        /// <summary>
        /// When false, AfterCheck and AfterSelect return at once. The Value setter clears it while
        /// it sets Checked and SelectedNode, so its own changes are not taken as user input and
        /// AfterCheck does not re-enter the setter.
        /// </summary>
        private bool m_HandleControlEvents = true;
        /// <summary>
        /// Backing store for Value; null means no condition, and then every node is unchecked and
        /// enabled.
        /// </summary>
        private SetupCondition m_SheetSetupCondition;
        /// <summary>
        /// Injections given to the more-conditions dialog and used as its query data source; while
        /// null, ShowMoreConditions does nothing.
        /// </summary>
        private IList<IInjection> m_InjectionList;

        public SetupConditionDropDownControl()
        {
            InitializeComponent();

            foreach (TreeNodeAdv node in treeViewAdv1.Nodes)
            {
                // Tags that are not strings, or nodes with no tag, give null here and fail every
                // comparison.
                var symbolic = node.Tag as string;
                if (symbolic == NodeValidate)
                {
                    // The validation node takes its text from the localized sample type name
                    // rather than from the resource file; the loop stops at the first node with
                    // that tag.
                    node.Text = SampleType.Validation.ToLocalizedString();
                    break;
                }
            }

            // Images are added under keys equal to the node tags, so the loop below can find each
            // node's image from its own tag.
            imageList1.Images.Add(NodeBlank, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionBlank_16x16);
            imageList1.Images.Add(NodeMatrix, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionMatrix_16x16);
            imageList1.Images.Add(NodeSpiked, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionSpiked_16x16);
            imageList1.Images.Add(NodeUnspiked, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnspiked_16x16);
            imageList1.Images.Add(NodeValidate, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionValidation_16x16);
            imageList1.Images.Add(NodeUnknown, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionUnknown_16x16);
            imageList1.Images.Add(NodeStandard, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InjectionStandard_16x16);
            imageList1.Images.Add(NodeFirstInjection, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FirstInjection_16x16);
            imageList1.Images.Add(NodeLastInjection, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.LastInjection_16x16);
            imageList1.Images.Add(NodeLastInjectionOfStandards, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.LastStandardInjection_16x16);
            imageList1.Images.Add(NodeMoreConditions, global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MoreConditions_16x16);

            // Replaces the fixed image positions set in InitializeComponent with the positions
            // found by key. Nodes with no matching branch, such as the each-injection node and the
            // separator rows, keep what the designer gave them.
            foreach (TreeNodeAdv node in treeViewAdv1.Nodes)
            {
                if ((node.Tag as string) == NodeBlank)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeBlank) };
                }
                else if ((node.Tag as string) == NodeMatrix)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeMatrix) };
                }
                else if ((node.Tag as string) == NodeSpiked)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeSpiked) };
                }
                else if ((node.Tag as string) == NodeUnspiked)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeUnspiked) };
                }
                else if ((node.Tag as string) == NodeValidate)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeValidate) };
                }
                else if ((node.Tag as string) == NodeUnknown)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeUnknown) };
                }
                else if ((node.Tag as string) == NodeStandard)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeStandard) };
                }
                else if ((node.Tag as string) == NodeFirstInjection)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeFirstInjection) };
                }
                else if ((node.Tag as string) == NodeLastInjection)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeLastInjection) };
                }
                else if ((node.Tag as string) == NodeLastInjectionOfStandards)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeLastInjectionOfStandards) };
                }
                else if ((node.Tag as string) == NodeMoreConditions)
                {
                    node.LeftImageIndices = new[] { imageList1.Images.IndexOfKey(NodeMoreConditions) };
                }
            }
        }


        public event EventHandler ValueChanged;

        /// <summary>
        /// Reading returns the stored condition. Setting it stores the value and then updates every
        /// checkbox and every node's enabled state to match.
        /// </summary>
        public SetupCondition Value
        {
            get => m_SheetSetupCondition;
            set
            {
                m_SheetSetupCondition = value;

                // Setting node.Checked raises AfterCheck, which would build a new SetupCondition
                // and assign Value again while this setter is still running.
                m_HandleControlEvents = false;
                foreach (TreeNodeAdv node in treeViewAdv1.Nodes)
                {
                    if (value != null)
                    {
                        // Each node is matched against every tag in turn. Nodes with no matching
                        // tag, such as the separator rows, are left unchanged when value is not
                        // null.
                        if ((node.Tag as string) == NodeEachInjection)
                        {
                            node.Checked = value.EachInjection;
                        }
                        if ((node.Tag as string) == NodeBlank)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeBlankRunInjections;
                        }
                        if ((node.Tag as string) == NodeMatrix)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeMatrixBlankInjections;
                        }
                        if ((node.Tag as string) == NodeSpiked)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeSpikedInjections;
                        }
                        if ((node.Tag as string) == NodeUnspiked)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeUnspikedInjections;
                        }
                        if ((node.Tag as string) == NodeStandard)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeStandardInjections;
                        }
                        if ((node.Tag as string) == NodeValidate)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeValidationInjections;
                        }
                        if ((node.Tag as string) == NodeUnknown)
                        {
                            node.Checked = value.InjectionTypeCondition.IncludeUnknownInjections;
                        }
                        if ((node.Tag as string) == NodeLastInjection)
                        {
                            // The three position nodes share one flags value, and each node shows
                            // whether its own flag is set, so several can be checked together.
                            node.Checked = value.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.LastInjection);
                        }
                        if ((node.Tag as string) == NodeFirstInjection)
                        {
                            node.Checked = value.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.FirstInjection);
                        }
                        if ((node.Tag as string) == NodeLastInjectionOfStandards)
                        {
                            node.Checked = value.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.LastStandardInjection);
                        }
                        if ((node.Tag as string) == NodeMoreConditions)
                        {
                            node.Checked = value.InjectionQueryCondition.Enabled;
                        }
                    }
                    else
                    {
                        node.Checked = false;
                    }
                }

                // When each-injection is checked, every other node is disabled. For example,
                // EachInjection true disables the other nodes, while EachInjection false or a null
                // value enables them again. The each-injection node itself is never disabled here.
                foreach (TreeNodeAdv node in treeViewAdv1.Nodes)
                {
                    if ((node.Tag as string) != NodeEachInjection)
                    {
                        node.Enabled = value == null || !value.EachInjection;
                    }
                }

                // Clearing the selection means a later click on the more-conditions node is a new
                // selection, so AfterSelect fires and the dialog can be opened again.
                treeViewAdv1.SelectedNode = null;
                m_HandleControlEvents = true;
            }
        }

        public IList<IInjection> InjectionList
        {
            get => m_InjectionList;
            set => m_InjectionList = value;
        }


        /// <summary>
        /// Runs when a node's check state changes. Builds a new condition from the check state of
        /// all nodes, not only the one that changed, and then publishes it.
        /// </summary>
        private void AfterCheck(object sender, TreeNodeAdvEventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            bool eachInjection = false;
            bool includeMoreConditions = false;
            var injectionConditionsToLoad = InjectionTypes.None;
            var extendedConditionsToLoad = ExtendedCondition.None;
            foreach (TreeNodeAdv node in treeViewAdv1.Nodes)
            {
                if ((node.Tag as string) == NodeEachInjection)
                {
                    eachInjection = node.Checked;
                }
                if ((node.Tag as string) == NodeBlank && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.BlankInjection;
                }
                if ((node.Tag as string) == NodeMatrix && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.MatrixInjection;
                }
                if ((node.Tag as string) == NodeSpiked && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.SpikedInjection;
                }
                if ((node.Tag as string) == NodeUnspiked && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.UnspikedInjection;
                }
                if ((node.Tag as string) == NodeStandard && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.StandardInjection;
                }
                if ((node.Tag as string) == NodeValidate && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.ValidateInjection;
                }
                if ((node.Tag as string) == NodeUnknown && node.Checked)
                {
                    injectionConditionsToLoad |= InjectionTypes.UnknownInjection;
                }
                if ((node.Tag as string) == NodeLastInjection && node.Checked)
                {
                    extendedConditionsToLoad |= ExtendedCondition.LastInjection;
                }
                if ((node.Tag as string) == NodeFirstInjection && node.Checked)
                {
                    extendedConditionsToLoad |= ExtendedCondition.FirstInjection;
                }
                if ((node.Tag as string) == NodeLastInjectionOfStandards && node.Checked)
                {
                    extendedConditionsToLoad |= ExtendedCondition.LastStandardInjection;
                }
                // Only a checked node sets this, so includeMoreConditions ends up true exactly
                // when the more-conditions node is checked.
                if ((node.Tag as string) == NodeMoreConditions && node.Checked)
                {
                    includeMoreConditions = node.Checked;
                }
            }

            // The node just changed decides which group survives. For example, with Blank and
            // Standard checked, checking Last Injection gives no injection types, LastInjection as
            // the position and more conditions off. Unchecking the last position node leaves
            // extendedConditionsToLoad at None, so nothing is cleared.
            if ((e.Node.Tag as string) == NodeLastInjection || (e.Node.Tag as string) == NodeLastInjectionOfStandards || (e.Node.Tag as string) == NodeFirstInjection)
            {
                if (extendedConditionsToLoad != ExtendedCondition.None)
                {
                    injectionConditionsToLoad = InjectionTypes.None;
                    includeMoreConditions = false;
                }
            }
            else if ((e.Node.Tag as string) == NodeMoreConditions)
            {
                if (includeMoreConditions)
                {
                    injectionConditionsToLoad = InjectionTypes.None;
                    extendedConditionsToLoad = ExtendedCondition.None;
                }
            }
            else
            {
                extendedConditionsToLoad = ExtendedCondition.None;
                includeMoreConditions = false;
            }

            // The stored query is carried into the new condition whatever was checked, so
            // unchecking more conditions does not lose a query already built; with no current
            // Value it stays null.
            IInjectionQueryDataModel query = null;
            if (Value != null)
            {
                query = Value.InjectionQueryCondition.InjectionQuery;
            }

            // Arguments are, in order: each injection, injection types, position flags, more
            // conditions enabled, query.
            var newSetting = new SetupCondition(eachInjection, injectionConditionsToLoad, extendedConditionsToLoad, includeMoreConditions, query);
            // Assigning through the property writes the cleared groups back into the checkboxes
            // and updates enabled states, with events suppressed by the setter.
            Value = newSetting;
            // Raised after Value has been replaced, so handlers reading Value see the new
            // condition.
            if(ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }


        /// <summary>
        /// Opens the more-conditions dialog and, if it is confirmed with OK, stores its query as an
        /// enabled more-conditions setting; cancelling leaves Value unchanged and raises no event.
        /// </summary>
        private void ShowMoreConditions()
        {
            if (InjectionList != null)
            {
                // No condition set yet is taken as one with no conditions.
                SetupCondition condition = Value ?? new SetupCondition(false, InjectionTypes.None, ExtendedCondition.None);
                // An existing query is pointed at the current injection list before the dialog
                // edits it. It must implement IQueryDataModel, or the cast throws. A null query is
                // handed to the dialog as it is.
                if (condition.InjectionQueryCondition.InjectionQuery != null)
                {
                    ((IQueryDataModel)condition.InjectionQueryCondition.InjectionQuery).QueryDataSource = new Data.InjectionReportingList(InjectionList);
                }

                // The using block disposes the form after the modal dialog closes, whatever the
                // result.
                using (var filterForm = new MoreInjectionConditionForm(condition.InjectionQueryCondition.InjectionQuery, RuleType.Injection, m_InjectionList))
                {
                    if (filterForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Unlike AfterCheck, this keeps the current each-injection flag, injection
                        // types and position flags alongside the enabled more-conditions query.
                        Value = new SetupCondition(condition.EachInjection, condition.InjectionTypeCondition.InjectionTypes, condition.ExtendedInjectionTypeCondition.ExtendedCondition, true, filterForm.InjectionQuery);

                        // raise value changed event
                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The dialog opens on selection, not on checking. Disabled nodes are skipped, so while
        /// each-injection is checked the more-conditions node does nothing.
        /// </summary>
        private void AfterSelect(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            if (treeViewAdv1.SelectedNode != null && (treeViewAdv1.SelectedNode.Tag as string) == NodeMoreConditions && treeViewAdv1.SelectedNode.Enabled)
            {
                ShowMoreConditions();
            }
        }
    }
}
