/*
 * Groups seven string constants that identify categories; each value is the constant's name
 * without its Category suffix, and as const fields they are compiled into the code that reads
 * them.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame {
	public class CategoryIdentifier {
		public const String SequenceEditorCategory = "SequenceEditor";
		public const String InstrumentMethodCategory = "InstrumentMethod";
		public const String DataProcessingCategory = "DataProcessing";
		public const String PrinterLayoutCategory = "PrinterLayout";
		public const String ElectronicReportCategory = "ElectronicReport";
		public const String SpectralLibraryCategory = "SpectralLibrary";
		public const String NonTargetedMSProcessingCategory = "NonTargetedMSProcessing";
	}
}
