/*
 * Maps database columns onto the members of each version's transfer data for three kinds of stored
 * item: reference spectra, library spectra and MS raw items. Each storage builds its column list
 * in its constructor by appending bindings to VersionColumnBindings, reports its item type, and
 * supplies an empty transfer object of the matching class. LibrarySpectrumStorage derives from
 * SpectrumStorage, so the base constructor runs first and the library columns come after every
 * reference spectrum column. MSRawItemStorage appends fixed columns and matching placeholder
 * values after the base sequences, so both sequences must stay aligned by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
/// <summary>
/// Storage for reference spectra, whose version columns are all declared through bindings in the
/// constructor.
/// </summary>
internal class SpectrumStorage : DataItemStorage
{
    public SpectrumStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
    {

        // The bindings that pass Select | Insert are limited to those two statement kinds. The
        // rest use whatever default SimpleColumnBinding applies.
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumSpectrumDataColumn, "SpectrumData",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumRetentionTimeColumn, "RetentionTime", 
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumTimeUnitColumn, "TimeUnit",
                                    StatementTypes.Select | StatementTypes.Insert));

        // Dotted names group the four values of one axis (min, max, unit, quantity) under a shared
        // prefix. The signal axis block below follows the same pattern.
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisMinColumn, "ScanAxis.Min",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisMaxColumn, "ScanAxis.Max",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisUnitColumn, "ScanAxis.Unit",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisQuantityColumn, "ScanAxis.Quantity",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumStepMinColumn, "StepMin",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumStepMaxColumn, "StepMax",
                                    StatementTypes.Select | StatementTypes.Insert));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisMinColumn, "SignalAxis.Min",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisMaxColumn, "SignalAxis.Max",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisUnitColumn, "SignalAxis.Unit",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisQuantityColumn, "SignalAxis.Quantity",
                                    StatementTypes.Select | StatementTypes.Insert));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumDetectorDeviceColumn, "DetectorDevice",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumIntegrationTimeColumn, "IntegrationTime",
                                    StatementTypes.Select | StatementTypes.Insert));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumReferenceScanAxisValueColumn, "ReferenceScanAxisValue",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumReferenceBandwidthColumn, "ReferenceBandwidth",
                                    StatementTypes.Select | StatementTypes.Insert));

        // The last two bindings pass no statement flags, unlike every binding above them in this
        // constructor.
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumAdditionalMetadataColumn, "AdditionalMetadata"));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectrumCommentColumn, "Comment"));
    }


    /// <summary>
    /// Subclasses override this, so a LibrarySpectrumStorage reports LibrarySpectrum even though it
    /// inherits every binding registered here.
    /// </summary>
    public override ItemTypeId ItemType => ItemTypeId.ReferenceSpectrum;

    /// <summary>
    /// Returns a new ReferenceSpectrumTransferData. The bindings above name members that this
    /// object's type must expose.
    /// </summary>
    protected override VersionTransferData CreateEmptyVersionTransferData()
    {
        return new ReferenceSpectrumTransferData();
    }

    /// <summary>
    /// Reference spectra may be link targets. The library subclass turns this off.
    /// </summary>
    protected override bool IsLinkTarget => true;
}


/// <summary>
/// Storage for library spectra: the full reference spectrum column set plus library-only columns,
/// appended in the order they are added here.
/// </summary>
internal class LibrarySpectrumStorage : SpectrumStorage
{
    public LibrarySpectrumStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
    {
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumTitleColumn, "Title"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumExtremumCountColumn, "ExtremumCount"));

        // Each date is bound to two columns, a UTC column and a plain date column, and both feed
        // the single AcquisitionDate member. The third argument is passed as null for both dates.
        VersionColumnBindings.Add(
            new DateTimeOffsetBinding(DatabaseSchema.LibrarySpectrumAcquisitionDateUtcColumn,
                                      DatabaseSchema.LibrarySpectrumAcquisitionDateColumn,
                                      null, 
                                      "AcquisitionDate"));
        VersionColumnBindings.Add(
            new DateTimeOffsetBinding(DatabaseSchema.LibrarySpectrumExtractDateUtcColumn,
                                      DatabaseSchema.LibrarySpectrumExtractDateColumn,
                                      null, 
                                      "ExtractDate"));

        // Only the extract user, original injection URL, instrument and instrument method name are
        // limited to Select and Insert in this constructor. The other library bindings take the
        // default.
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumExtractUserColumn, "ExtractUser",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumOriginalInjectionUrlColumn, "OriginalInjectionUrl",
                                    StatementTypes.Select | StatementTypes.Insert));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumKovatsIndexColumn, "KovatsIndex"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumRetentionIndexColumn, "RetentionIndex"));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumDetectorSerialNoColumn, "DetectorSerialNumber"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumInstrumentColumn, "Instrument",
                                    StatementTypes.Select | StatementTypes.Insert));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumInstrumentMethodNameColumn, "InstrumentMethodName",
                                    StatementTypes.Select | StatementTypes.Insert));

        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.LibrarySpectrumSolventCompositionColumn, "SolventComposition"));
    }

    public override ItemTypeId ItemType => ItemTypeId.LibrarySpectrum;

    protected override VersionTransferData CreateEmptyVersionTransferData()
    {
        return new LibrarySpectrumTransferData();
    }

    /// <summary>
    /// Overrides the base value of true, so library spectra are not treated as link targets.
    /// </summary>
    protected override bool IsLinkTarget => false;
}

/// <summary>
/// Storage for MS raw items. The raw file columns are declared as bindings, and the axis, step and
/// serial number columns are appended by the two overrides below.
/// </summary>
internal class MSRawItemStorage : RawDataItemStorage
{
    public MSRawItemStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
    {
        // RawFileId is bound to the same column that FileIdColumn returns at the end of the class.
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldFileIdColumn, "RawFileId"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldFileHashColumn, "RawFileHash"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldMetaDataColumn, "Metadata"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldRawSpectraKindColumn, "RawSpectraKind"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorDeviceColumn, "DetectorDevice"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorTypeColumn, "DetectorType"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldDriverIdColumn, "DriverId"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsFinishedColumn, "IsFinished"));
        VersionColumnBindings.Add(
            new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsTimeContinuousColumn, "IsTimeContinuous"));
    }

    #region overridden methods
    public override ItemTypeId ItemType => ItemTypeId.MSRawItem;

    protected override VersionTransferData CreateEmptyVersionTransferData()
    {
        return new MSRawItemTransferData();
    }

    /// <summary>
    /// Yields the base columns first, then 15 extra columns in a fixed order, for every
    /// statementTypes and schemaVersion. Example: if the base yields 9 columns, the time axis min
    /// column is at position 10 and the detector serial number column at position 24.
    /// </summary>
    protected override IEnumerable<DataColumn> GetVersionColumns(StatementTypes statementTypes, Version schemaVersion)
    {
        foreach (var dataColumn in base.GetVersionColumns(statementTypes, schemaVersion))
            yield return dataColumn;

        // The time, scan and signal axes each contribute min, max, unit and quantity, in that
        // order. GetVersionValues repeats the same order.
        yield return DatabaseSchema.SpectralFieldTimeAxisMinColumn;
        yield return DatabaseSchema.SpectralFieldTimeAxisMaxColumn;
        yield return DatabaseSchema.SpectralFieldTimeAxisUnitColumn;
        yield return DatabaseSchema.SpectralFieldTimeAxisQuantityColumn;

        yield return DatabaseSchema.SpectralFieldScanAxisMinColumn;
        yield return DatabaseSchema.SpectralFieldScanAxisMaxColumn;
        yield return DatabaseSchema.SpectralFieldScanAxisUnitColumn;
        yield return DatabaseSchema.SpectralFieldScanAxisQuantityColumn;

        yield return DatabaseSchema.SpectralFieldSignalAxisMinColumn;
        yield return DatabaseSchema.SpectralFieldSignalAxisMaxColumn;
        yield return DatabaseSchema.SpectralFieldSignalAxisUnitColumn;
        yield return DatabaseSchema.SpectralFieldSignalAxisQuantityColumn;

        yield return DatabaseSchema.SpectralFieldStepMinColumn;
        yield return DatabaseSchema.SpectralFieldStepMaxColumn;

        yield return DatabaseSchema.SpectralFieldDetectorSerialNumberColumn;
    }

    /// <summary>
    /// Yields the base values, then exactly 15 constants, one for each extra column in
    /// GetVersionColumns. Values pair with columns by position, so adding, removing or reordering a
    /// column there without the same change here shifts every later value onto the wrong column.
    /// The version argument does not affect the appended constants.
    /// </summary>
    protected override IEnumerable<object> GetVersionValues(VersionTransferData version, StatementTypes statementTypes, Version schemaVersion)
    {
        foreach (var dataColumn in base.GetVersionValues(version, statementTypes, schemaVersion))
            yield return dataColumn;

        // For each axis, min and max get 0.0 and unit and quantity get an empty string, matching
        // the min, max, unit, quantity column order.
        yield return 0.0;
        yield return 0.0;
        yield return String.Empty;
        yield return String.Empty;

        yield return 0.0;
        yield return 0.0;
        yield return String.Empty;
        yield return String.Empty;

        yield return 0.0;
        yield return 0.0;
        yield return String.Empty;
        yield return String.Empty;

        // The step min and step max columns get 0.0.
        yield return 0.0;
        yield return 0.0;

        // The detector serial number column gets an empty string, closing the 15 placeholders.
        yield return String.Empty;
    }

    /// <summary>
    /// Identifies the raw file ID column to the base raw data storage. This is the column bound to
    /// RawFileId in the constructor.
    /// </summary>
    protected override DataColumn FileIdColumn => DatabaseSchema.SpectralFieldFileIdColumn;
    #endregion
}
}
