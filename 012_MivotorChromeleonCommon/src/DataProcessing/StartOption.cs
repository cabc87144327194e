/*
 * Four start options; None is first, so it is the default value.
 */
namespace Mivotor.Chromeleon.Common.DataProcessing
{
	public enum StartOption
	{
		None,
		All,
		Align,
		Frame
	}
}
