/*
 * Turns off both the choice list and the type-in editor for injection specifications, and returns
 * a new, empty choice collection on every call.
 */
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public class InjectionSpecificationUserInterfaceHelper : IUserInterfaceHelper
	{
		public IChoiceCollection GetChoiceList(FormatInfo formatInfo)
		{
			ChoiceCollection choiceList = new ChoiceCollection();
			return choiceList;
		}

		public bool UseChoiceList
		{
			get { return false; }
		}

		public bool UseTypeInEditor
		{
			get { return false; }
		}
	}
}
