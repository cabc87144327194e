/*
 * A list entry for a checked list box: its text is fixed when the entry is created, while the
 * check state and image index can be changed freely.
 */
using System;

using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class CheckedListBoxItem : ICheckedListBoxItem, IListBoxItem
	{
		public CheckedListBoxItem(string text)
		{
			if (string.IsNullOrEmpty(text))
				throw new ArgumentException("text is null or empty", "text");
			Text = text;
		}

		public bool IsChecked
		{
			get;
			set;
		}

		public int ImageIndex
		{
			get;
			set;
		}

		public string Text
		{
			get;
			private set;
		}

		public string ToolTipText
		{
			// No tooltip text is ever supplied.
			get { return null; }
		}
	}
}
