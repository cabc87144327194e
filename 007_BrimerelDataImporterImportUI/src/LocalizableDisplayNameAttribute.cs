using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Brimerel.DataImporter.Properties;

namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Display Name attribute for localization.
	/// </summary>
	internal class LocalizableDisplayNameAttribute : DisplayNameAttribute
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="LocalizableDisplayNameAttribute"/> class.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="fallback">Resource fallback.</param>
		public LocalizableDisplayNameAttribute(string resourceName, string fallback)
		{
			m_ResourceName = resourceName;
			m_Fallback = fallback;
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				ResourceManager rMgr;
				string localized;

				rMgr = Resources.ResourceManager;

				// Read on every access, so a property caption follows the current culture; the
				// neutral resource comes next, then the given fallback.
				localized = rMgr.GetString(m_ResourceName, CultureInfo.CurrentCulture);
				localized = localized ?? rMgr.GetString(m_ResourceName);
				// The fallback is returned only when no resource under this name exists.
				return localized ?? m_Fallback;
			}
		}

		private readonly string m_Fallback;
		private readonly string m_ResourceName;
	}
}
