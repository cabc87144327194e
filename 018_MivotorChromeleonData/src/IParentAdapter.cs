/*
 * Extends a connection adapter so it can create a child adapter for each item.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
	internal interface IParentAdapter: IConnectionAdapter
	{
		IConnectionAdapter CreateChildAdapter(DataItemInfo item);
	}
}
