using System.Globalization;
using System.Resources;
using Brimerel.DataImporter.Properties;


namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Caption attribute for localization.
	/// </summary>
	internal class LocalizableCategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizableCategoryAttribute"/> class.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="fallback">Resource fallback.</param>
		public LocalizableCategoryAttribute(string resourceName, string fallback)
		{
			m_ResourceName = resourceName;
			m_Fallback = fallback;
		}

		/// <summary>
		/// Gets the localized string.
		/// </summary>
		/// <param name="value">The original value to be overridden.</param>
		/// <returns>The localized string to use.</returns>
		protected override string GetLocalizedString(string value)
		{
			ResourceManager rMgr;
			string localized;

			// The lookup happens each time the category is asked for, so a culture change is
			// picked up on the next call.
			rMgr = Resources.ResourceManager;

			// Looks up the current UI culture first, then the neutral resources, and only then the
			// fallback text, so a missing translation never yields null.
			localized = rMgr.GetString(m_ResourceName, CultureInfo.CurrentCulture);
			localized = localized ?? rMgr.GetString(m_ResourceName);

			return localized ?? m_Fallback;
		}

		private readonly string m_Fallback;
		private readonly string m_ResourceName;
	}
}
