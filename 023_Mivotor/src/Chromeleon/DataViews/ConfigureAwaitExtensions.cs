// Written from its caller in 023 (DataTreeView's background check of a remote vault).
namespace Mivotor.Chromeleon.DataViews
{
    using System;
    using System.Threading.Tasks;
    using Syncfusion.Windows.Forms.Tools;

    internal static class ConfigureAwaitExtensions
    {
        /// <summary>
        /// Runs the action on the thread of the node's tree; the task ends when it has run (at once
        /// when the node is no longer in a tree that can run it).
        /// </summary>
        public static Task RunOnUIThreadAsync(TreeNodeAdv node, Action action)
        {
            var done = new TaskCompletionSource<object>();
            var tree = node.TreeView;
            if (tree == null || tree.IsDisposed || !tree.IsHandleCreated)
            {
                done.SetResult(null);
                return done.Task;
            }

            tree.BeginInvoke(new Action(() =>
            {
                try
                {
                    action();
                    done.SetResult(null);
                }
                catch (Exception exception)
                {
                    done.SetException(exception);
                }
            }));
            return done.Task;
        }
    }
}
