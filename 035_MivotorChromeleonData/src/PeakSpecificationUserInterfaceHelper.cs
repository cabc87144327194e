/*
 * Returns a new empty choice collection per call and reports false for UseChoiceList and
 * UseTypeInEditor, so peak specifications get neither editor aid.
 */
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public class PeakSpecificationUserInterfaceHelper : IUserInterfaceHelper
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
