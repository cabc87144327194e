/*
 * Maps a subfolder by filling in only its creation and update times; no other data is read.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	internal class SubFolderMapper : BaseChromeleon6Mapper
	{
		public SubFolderMapper(Chromeleon6ConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof (ISubFolder))
		{
		}

		public override void LoadData(IDataItem item)
		{
			InitializeCreationAndUpdateTime(((SubFolder)item).Data);
		}
	}
}
