/*
 * Flag set of property categories: None is 0, and every other member is a distinct bit from 1<<0
 * to 1<<7.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
	[Flags]
	public enum ItemPropertyCategories
	{
		None,
		General = 1 << 0,
		Locked = 1 << 1,
		CacheData = 1 << 2,
		Implicit = 1 << 3,
		MountInfo = 1 << 4,
        DataVaultSetting = 1 << 5,
		SignStatus = 1 << 6,
		MountInfoForParentFolder = 1 << 7
	}
}
