using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.Serialization
{
	/// <summary>Searches and localizes the trees of the formatted writers.</summary>
	public static class IBaseNodeTreeUtils
	{
		/// <summary>The first object node below <paramref name="root"/> (depth first) of <paramref name="objectType"/>; null when none.</summary>
		public static IObjectNode FindFirstChildByObjectType(string objectType, IBaseNode root)
		{
			return Descendants(root).OfType<IObjectNode>().FirstOrDefault(node => node.ObjectType == objectType);
		}

		/// <summary>The first node below <paramref name="root"/> (depth first) shown as <paramref name="displayName"/>; null when none.</summary>
		public static IBaseNode FindFirstNodeByDisplayName(string displayName, IBaseNode root)
		{
			return Descendants(root).FirstOrDefault(node => node.DisplayName == displayName);
		}

		/// <summary>Localizes the tree with resource <paramref name="entries"/> (key and text).</summary>
		public static void LocalizeIBaseNodeTree(IList<DictionaryEntry> entries, IBaseNode root)
		{
			LocalizeIBaseNodeTree(new EntryLocalizer(entries), root);
		}

		/// <summary>
		/// Replaces, in place, the display names of <paramref name="root"/> and the nodes below by their texts
		/// (a display name is a key or markup) and resolves the markup in the values; nodes written as not
		/// localizable stay as they are.
		/// </summary>
		public static void LocalizeIBaseNodeTree(IBaseNodeTextLocalizer localizer, IBaseNode root)
		{
			foreach (var node in new[] { root }.Concat(Descendants(root)))
			{
				var unified = node as Implementation.UnifiedNode;
				if (unified != null && !unified.IsLocalizable)
					continue;
				if (node.DisplayName != null)
					node.DisplayName = DefaultBaseNodeTextLocalizer.Localize(localizer, node.DisplayName, true);
				if (node.Value != null)
					node.Value = DefaultBaseNodeTextLocalizer.Localize(localizer, node.Value, false);
			}
		}

		private static IEnumerable<IBaseNode> Descendants(IBaseNode root)
		{
			foreach (var child in root.ChildNodes)
			{
				yield return child;
				foreach (var descendant in Descendants(child))
					yield return descendant;
			}
		}

		private sealed class EntryLocalizer : IBaseNodeTextLocalizer
		{
			private readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

			public EntryLocalizer(IEnumerable<DictionaryEntry> entries)
			{
				foreach (var entry in entries)
				{
					var text = entry.Value as string;
					if (text != null)
						m_Texts[(string)entry.Key] = text;
				}
			}

			public string GetText(string key)
			{
				string text;
				return m_Texts.TryGetValue(key, out text) ? text : null;
			}
		}
	}
}
