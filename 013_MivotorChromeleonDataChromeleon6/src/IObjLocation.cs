/*
 * Lets a location description build its CM6 SDK CmObjLocation on demand.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
	using CM6SDKLib;

	internal interface IObjLocation
	{
		CmObjLocation CreateCmObjLocation();
	}
}
