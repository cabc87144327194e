/*
 * Presents a Chromeleon 6 spectra library as a parent item. LoadData only sets the times and
 * copies the item name into the title. LoadChildren starts from the base children, opens the
 * library, and appends one entry per library spectrum. Each entry gets an id mapped from the
 * library directory and the spectrum index.
 */
using System.Collections.Generic;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	/// Maps a Chromeleon 6 spectra-library to a CM7 spectra-library
	/// </summary>
	internal class SpectraLibraryMapper : BaseChromeleon6Mapper
	{
		public SpectraLibraryMapper(Chromeleon6ConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(ISpectraLibrary))
		{
		}

		public override void LoadData(IDataItem item)
		{
			var data = ((SpectraLibrary)item).Data;
			InitializeCreationAndUpdateTime(data);
			data.Title = item.Name;
		}

		private CmSpecLib GetCm6SpecLib(IDataItem item)
		{
            var objLocation = this.GetObjLocation(item);
			var cm6SpecLib = objLocation.SpecLib();
			return cm6SpecLib;
		}

		public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
		{
			var children = new List<DataItemInfo>(base.LoadChildren(item));
			ImportLog.Log4NetLog.InfoFormat("Reading directory of spectra-library {0}", item.Name);

			var cm6SpecLib = this.GetCm6SpecLib(item);
			// Spectra are visited by index from 0 to NLibSpectra - 1.
			var spectrumCount = cm6SpecLib.NLibSpectra;
			for (var idxSpectrum = 0; idxSpectrum < spectrumCount; idxSpectrum++)
			{
				var lspec = cm6SpecLib.GetLibSpectrum(idxSpectrum);
				ImportLog.Log4NetLog.InfoFormat("  {0}/{1} Adding entry {2}", (idxSpectrum + 1), spectrumCount, lspec.Key);

				// The child location pairs the library directory with the spectrum index, and the
				// GUID mapping turns that pair into an id.
				var idxLocation = new ChildIndexObjLocation(cm6SpecLib.Directory, idxSpectrum);
				var id = this.ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(idxLocation);

				const int orderInParent = 10000;

				var name = MappingHelper.GetValidChildItemName(item, ItemTypeId.cidSpectralLibraryEntry, lspec.Key);
				// The same id is passed as both identifiers. The order is 10000 plus the index, so
				// the third spectrum (index 2) gets 10002.
				var dataItmInfo = new DataItemInfo(id, id, ItemTypeId.cidSpectralLibraryEntry, name, item.Id, orderInParent + idxSpectrum, ParentChildRelationType.Data);
				children.Add(dataItmInfo);

				// Each spectrum is released once its entry has been built; the library itself is
				// released after the loop.
				SafeReleaseComObject(lspec);
			}

			SafeReleaseComObject(cm6SpecLib);

			return children;
		}
	}
}
