using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DiffModule.Engine;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.DiffModule.UI
{
    /// <summary>Creates the control that shows a document of differences.</summary>
    public static class CompareActivator
    {
        public static CompareBaseControl CreateComparisonControl(IDiffDocument document)
        {
            return new CompareBaseControl(document);
        }

        /// <summary>The control that shows the differences of a pair of versions.</summary>
        public static CompareBaseControl CreateComparisonControl(ComparisonPair<Mivotor.Common.Serialization.IBaseNode> pair)
        {
            return new CompareBaseControl(DiffDocumentFactory.GetDiffDocument(pair));
        }
    }

    /// <summary>
    /// Shows the unified tree of two versions: a node a line with its value, changed values as
    /// "original → changed", added nodes green, removed ones red and changed ones blue.
    /// </summary>
    public class CompareBaseControl : UserControl
    {
        private readonly TreeView m_TreeView = new TreeView();
        private readonly Label m_LabelDetails = new Label();

        public CompareBaseControl(IDiffDocument document)
        {
            Document = document;
            m_LabelDetails.Dock = DockStyle.Top;
            m_LabelDetails.AutoSize = false;
            m_LabelDetails.Height = 20;
            m_TreeView.Dock = DockStyle.Fill;
            Controls.Add(m_TreeView);
            Controls.Add(m_LabelDetails);
            if (document != null)
            {
                m_TreeView.Nodes.Add(ToTreeNode(document.Root));
                m_TreeView.ExpandAll();
            }
        }

        public IDiffDocument Document { get; private set; }

        /// <summary>The kind of report the control's content goes to.</summary>
        public ReportType ReportType { get; set; }

        /// <summary>Header fields the report of the control's content gets besides the default ones.</summary>
        public IEnumerable<ReportHeaderField> AdditionalReportHeaderFields { get; set; }

        /// <summary>True when two versions are compared; false when one item's changes are shown.</summary>
        public bool IsCompareControl { get; set; }

        /// <summary>The caption of the details.</summary>
        public string CustomDetailsText
        {
            get { return m_LabelDetails.Text; }
            set { m_LabelDetails.Text = value; }
        }

        private static TreeNode ToTreeNode(DiffNode node)
        {
            string value = node.State == DiffState.Changed && node.OriginalValue != node.ChangedValue
                ? string.Format(CultureInfo.CurrentCulture, "{0} \u2192 {1}", node.OriginalValue, node.ChangedValue)
                : node.ChangedValue ?? node.OriginalValue;
            var treeNode = new TreeNode(string.IsNullOrEmpty(value) ? node.Name : node.Name + ": " + value)
            {
                ForeColor = node.State == DiffState.Added ? Color.Green : node.State == DiffState.Removed ? Color.Red
                    : node.State == DiffState.Changed ? Color.Blue : SystemColors.WindowText,
            };
            treeNode.Nodes.AddRange(node.Children.Select(ToTreeNode).ToArray());
            return treeNode;
        }
    }
}
