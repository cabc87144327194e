/*
 * Static helpers for walking the control tree of a pane layout. They build a splitter pane or a
 * single pane from a PaneLayoutItem, find the nearest ancestor of a given type, and search
 * depth-first for a descendant of a given type that matches a predicate. GetSelectedPane combines
 * the descendant search with each pane's Selected flag.
 */
using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
	internal static class ControlHelper
	{
		public static Control CreateFromPaneLayout(PaneLayoutItem paneLayout)
		{
			if (paneLayout.IsSplitter)
			{
				return DualPaneControl.Create(paneLayout);
			}
			else
			{
				return SinglePaneControl.Create(paneLayout);
			}
		}

		public static ILayoutEditor GetLayoutEditor(Control control)
		{
			return FindParent<ILayoutEditor>(control);
		}

		public static IPane GetSelectedPane(Control control)
		{
			var selectablePane = FindChild<ISelectablePane>(
				control,
				delegate(ISelectablePane pane)
				{
					return pane.Selected;
				});

			// Returns null when no selected ISelectablePane exists, or when the one found is not
			// an IPane.
			return selectablePane as IPane;
		}

		#region Private Methods

		public static T FindParent<T>(Control control) where T : class
		{
		    // The walk starts with the control itself, so a control that already implements T is
		    // returned.
		    for (Control child = control; child != null; child = child.Parent)
			{
				T parent = child as T;
				if (parent != null)
				{
					return parent;
				}
			}
			return null;
		}

		public static T FindChild<T>(Control parent) where T : class
		{
			return ControlHelper.FindChild<T>(
				parent,
				delegate(T child)
				{
					return true;
				});
		}

		public static T FindChild<T>(Control parent, Func<T, bool> match) where T : class
		{
			return ControlHelper.FindChild(parent.Controls, match);
		}

		private static T FindChild<T>(Control.ControlCollection controls, Func<T, bool> match) where T : class
		{
			// The search is depth-first and pre-order. A child that is a T but fails match is not
			// returned, yet its own children are still searched. The first hit in Controls order
			// wins, and the starting parent itself is never tested.
			foreach (Control lChildControl in controls)
			{
				T control = lChildControl as T;
				if (control == null || !match(control))
				{
					control = ControlHelper.FindChild<T>(lChildControl.Controls, match);
				}

				if (control != null)
				{
					return control;
				}
			}

			return null;
		}

		#endregion
	}
}
