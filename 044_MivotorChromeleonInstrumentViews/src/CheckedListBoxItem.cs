/*
 * Wraps a non-empty label as a list entry with a settable check state and image index; the text is
 * fixed after construction and the tooltip is always null.
 */
using System;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.InstrumentViews
{
  internal class CheckedListBoxItem : ICheckedListBoxItem
  {
    public CheckedListBoxItem(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        throw new ArgumentException("text is null or empty", "text");
      }
      Text = text;
    }

    public bool IsChecked { get; set; }

    public int ImageIndex { get; set; }

    public string Text { get; private set; }

    public string ToolTipText
    {
      get { return null; }
    }
  }
}
