using System.Linq;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.Instruments.Server {
    static class ISyntaxNodeExtensions {

        /// <summary>
        /// This extension method is used to filter hidden or invisible syntax nodes.
        /// </summary>
        public static bool IsVisibleInEditor(this ISyntaxNode node) {

            // The time step followed by a comment does the capture or stop data output. Since the
            // time step is represented by a simple InstrumentMethod command, we need it to represent
            // the logical structure as well.
            if (node is ITimeStepNode) {
                // Only a time step that is its parent's first child is hidden; time steps further
                // down stay visible.
                if (node.Parent != null && node.Parent.Children.FirstOrDefault() == node) {
                    return false;
                }
            }

            // The if block is structurally equal to any other structure (it has one child).
            // For the diff it is better to keep the structure but to hide the if block itself.
            if (node is IIfBlockNode) {
                // If blocks are always hidden, while their children keep their place in the tree.
                return false;
            }

            return true;
        }

        /// <summary>
        /// A few syntax nodes found in instrument methods do not final END token but they improve the readibility.
        /// </summary>
        public static bool EditorHasBlockEndLine(this ISyntaxNode node) {

            // If block
            if (node is IIfBlockNode) {
                return true;
            }

            // Trigger block
            if (node is ITriggerNode) {
                return true;
            }

            return false;
        }
    }
}
