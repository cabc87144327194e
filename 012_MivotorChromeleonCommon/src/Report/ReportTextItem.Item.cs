namespace Mivotor.Chromeleon.Common.Report
{
	/// <summary>
	/// A value together with the text a report shows for it and sorts it by.
	/// </summary>
	public class ReportTextItem<T>
	{
		public ReportTextItem(string text, T value)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; private set; }

		public T Value { get; private set; }
	}
}
