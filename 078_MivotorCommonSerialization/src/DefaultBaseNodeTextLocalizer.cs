using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Localizes the texts of a formatted tree from a resource manager, with <see cref="Replacement"/>
	/// texts taking precedence. Writers put texts that are translated only when the tree is shown in
	/// markup ("[[key|default]]", "[[#double:format|value]]", ...) made by the Make... methods here;
	/// <see cref="IBaseNodeTreeUtils.LocalizeIBaseNodeTree(IBaseNodeTextLocalizer, IBaseNode)"/> resolves it.
	/// </summary>
	public class DefaultBaseNodeTextLocalizer : IBaseNodeTextLocalizer
	{
		private const string MarkupStart = "[[";
		private const string MarkupEnd = "]]";
		private const string DoubleKind = "#double:";
		private const string DateKind = "#date:";
		private const string StringKind = "#string:";

		private readonly ResourceManager m_ResourceManager;
		private readonly Dictionary<string, string> m_Replacement = new Dictionary<string, string>();

		public DefaultBaseNodeTextLocalizer(ResourceManager resourceManager)
		{
			m_ResourceManager = resourceManager;
		}

		/// <summary>Texts by key that are used instead of the resources.</summary>
		public IDictionary<string, string> Replacement
		{
			get { return m_Replacement; }
		}

		public string GetText(string key)
		{
			string text;
			if (m_Replacement.TryGetValue(key, out text))
				return text;
			return m_ResourceManager == null ? null : m_ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
		}

		/// <summary>A text shown as the text of <paramref name="key"/>, or as <paramref name="defaultText"/> where no text of it is known.</summary>
		public static string MakeLocalizableMarkupTextWithDefault(string key, string defaultText)
		{
			return MarkupStart + key + "|" + defaultText + MarkupEnd;
		}

		/// <summary>A number shown in the culture of the reader with <paramref name="format"/>.</summary>
		public static string MakeLocalizableDoubleWithFormat(double value, string format)
		{
			return MarkupStart + DoubleKind + format + "|" + value.ToString("R", CultureInfo.InvariantCulture) + MarkupEnd;
		}

		/// <summary>A date (given in invariant form) shown in the culture of the reader with <paramref name="format"/>.</summary>
		public static string MakeLocalizableStringWithDate(string invariantDate, string format)
		{
			return MarkupStart + DateKind + format + "|" + invariantDate + MarkupEnd;
		}

		/// <summary>A text shown as it is (never taken as a key), formatted with <paramref name="format"/> where it is formattable.</summary>
		public static string MakeLocalizableStringWithFormat(string value, string format)
		{
			return MarkupStart + StringKind + format + "|" + value + MarkupEnd;
		}

		/// <summary>
		/// The shown form of <paramref name="text"/>: markup resolved, else the text of the key
		/// <paramref name="text"/> when <paramref name="isKey"/>, else the text as it is.
		/// </summary>
		internal static string Localize(IBaseNodeTextLocalizer localizer, string text, bool isKey)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			var separator = text.IndexOf('|');
			if (!text.StartsWith(MarkupStart, StringComparison.Ordinal) || !text.EndsWith(MarkupEnd, StringComparison.Ordinal) || separator < 0)
				return isKey ? localizer.GetText(text) ?? text : text;
			var head = text.Substring(MarkupStart.Length, separator - MarkupStart.Length);
			var tail = text.Substring(separator + 1, text.Length - separator - 1 - MarkupEnd.Length);
			if (head.StartsWith(DoubleKind, StringComparison.Ordinal))
				return double.Parse(tail, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(head.Substring(DoubleKind.Length), CultureInfo.CurrentCulture);
			if (head.StartsWith(DateKind, StringComparison.Ordinal))
				return DateTime.Parse(tail, CultureInfo.InvariantCulture).ToString(head.Substring(DateKind.Length), CultureInfo.CurrentCulture);
			if (head.StartsWith(StringKind, StringComparison.Ordinal))
				return tail;
			return localizer.GetText(head) ?? tail;
		}
	}
}
