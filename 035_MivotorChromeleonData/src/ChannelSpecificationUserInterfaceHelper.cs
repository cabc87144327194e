/*
 * Lets a channel specification be both picked and typed; the list's single entry is the localized
 * name of the Off mode wrapped in angle brackets.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
	public class ChannelSpecificationUserInterfaceHelper : IUserInterfaceHelper
	{
		public IChoiceCollection GetChoiceList(FormatInfo formatInfo)
		{
			ChoiceCollection choiceList = new ChoiceCollection
			{
				string.Format("<{0}>", ChannelSpecificationMode.Off.ToLocalizedString()),
			};
			return choiceList;
		}

		public bool UseChoiceList
		{
			get { return true; }
		}

		public bool UseTypeInEditor
		{
			get { return true; }
		}
	}
}
