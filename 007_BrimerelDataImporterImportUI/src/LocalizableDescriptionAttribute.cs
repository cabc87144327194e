using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Brimerel.DataImporter.Properties;


namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Description attribute for localization.
	/// </summary>
	internal class LocalizableDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizableDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="fallback">Resource fallback.</param>
		public LocalizableDescriptionAttribute(string resourceName, string fallback)
		{
			m_ResourceName = resourceName;
			m_Fallback = fallback;
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public override string Description
		{
			get
			{
				ResourceManager rMgr;
				string localized;

				rMgr = Resources.ResourceManager;

				// Resolved on every read rather than cached, so the description follows the
				// culture in effect when the grid asks for it.
				localized = rMgr.GetString(m_ResourceName, CultureInfo.CurrentCulture);
				localized = localized ?? rMgr.GetString(m_ResourceName);
				// The fallback is used only when both the culture and neutral lookups return null.
				return localized ?? m_Fallback;
			}
		}

		private readonly string m_Fallback;
		private readonly string m_ResourceName;
	}
}
