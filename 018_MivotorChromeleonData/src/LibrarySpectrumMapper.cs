/*
 * Maps library spectrum items by adding library-specific bindings on top of the shared spectrum
 * bindings from SpectrumMapperBase. Most are plain column-to-property pairs. The acquisition and
 * extract dates use DateTimeOffsetBinding, which joins a UTC date column and a plain date column
 * into one property ending in "Ex".
 */
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal class LibrarySpectrumMapper : SpectrumMapperBase
    {
        public LibrarySpectrumMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ILibrarySpectrum))
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumTitleColumn, "Title"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumExtremumCountColumn, "ExtremumCount"));

            //DateTimeOffsets          
            ColumnBindings.Add(
                new DateTimeOffsetBinding(
                    DatabaseSchema.LibrarySpectrumAcquisitionDateUtcColumn, 
                    DatabaseSchema.LibrarySpectrumAcquisitionDateColumn, 
                    null, 
                    "AcquisitionDateEx"));
            // Follows the same pattern as the acquisition date binding: the UTC column, the plain
            // date column, a null third argument, and the target property.
            ColumnBindings.Add(
                new DateTimeOffsetBinding(
                    DatabaseSchema.LibrarySpectrumExtractDateUtcColumn,
                    DatabaseSchema.LibrarySpectrumExtractDateColumn,
                    null,
                    "ExtractDateEx"));

            // Passing Select | Insert limits this binding to those statement kinds. Bindings given
            // no statement types keep the binding class default.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumExtractUserColumn, "ExtractUser", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumOriginalInjectionUrlColumn, "OriginalInjectionUrl", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumKovatsIndexColumn, "KovatsIndex"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumRetentionIndexColumn, "RetentionIndex"));

            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumDetectorSerialNoColumn, "DetectorSerialNumber"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumInstrumentColumn, "Instrument", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumInstrumentMethodNameColumn, "InstrumentMethodName", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumSolventCompositionColumn, "SolventComposition"));
        }
    }
}
