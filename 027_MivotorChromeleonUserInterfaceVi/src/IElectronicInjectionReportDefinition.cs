using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>Contains properties for establishing an electronic injection report.</summary>
	public interface IElectronicInjectionReportDefinition
	{
		/// <summary>Gets the <b>RelativeId</b> of the injection assigned to this electronic injection report.</summary>
		Int32 RelativeInjectionId { get; }

		/// <summary>Gets the sheet infos of this injection.</summary>
		IEnumerable<SheetInfo> SheetInfoCollection { get; }

		/// <summary>Gets the uncompressed binary code of the spreadsheet to report this injection.</summary>
		byte[] GetUncompressedSpreadsheetBlob();

		/// <summary>Gets the SheetInfo for a specific sheet name.</summary>
		/// <param name="sheetName">Name of the sheet.</param>
		SheetInfo GetSheetInfo(string sheetName);
	}
}
