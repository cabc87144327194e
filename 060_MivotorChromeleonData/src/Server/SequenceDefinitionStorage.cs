/*
 * Maps sequence definition version data to database columns by filling the inherited
 * VersionColumnBindings in the constructor, with each binding pairing a schema column with a
 * SequenceDefinitionTransferData property name. The overrides tell DataItemStorage which item type
 * this storage serves and how to create an empty transfer object. They also mark sequence
 * definitions as link sources that carry custom values and fields.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SequenceDefinitionStorage : DataItemStorage
  {
    public SequenceDefinitionStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages,
      SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
      : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
    {
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionSequenceLocationColumn, nameof(SequenceDefinitionTransferData.SequenceLocation)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionSequenceNameColumn, nameof(SequenceDefinitionTransferData.SequenceName)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionPreferredChannelColumn, nameof(SequenceDefinitionTransferData.PreferredChannel)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionPreferredReportDefinitionColumn, nameof(SequenceDefinitionTransferData.PreferredReportDefinition)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionPreferredDataPresentationLayoutColumn, nameof(SequenceDefinitionTransferData.PreferredDataPresentationLayout)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionDesignatedSignatureStatesColumn, nameof(SequenceDefinitionTransferData.DesignatedSignatureStates)));
      // The description column feeds the Comment property, so the names differ here; the block
      // after it binds a second, obsolete layout column to the same
      // PreferredDataPresentationLayout property as the binding above.
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionDescriptionColumn, nameof(SequenceDefinitionTransferData.Comment)));

      {
        //obsolete
        VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDefinitionPreferredDataPresentationLayoutColumnObsolete, nameof(SequenceDefinitionTransferData.PreferredDataPresentationLayout)));
      }
    }

    public override ItemTypeId ItemType { get { return ItemTypeId.SequenceDefinition; } }
    /// <summary>
    /// Returns the transfer type whose property names the bindings above refer to by nameof.
    /// </summary>
    protected override VersionTransferData CreateEmptyVersionTransferData()
    {
      return new SequenceDefinitionTransferData();
    }
    /// <summary>
    /// These three flags all return true, switching on link-source, custom-value and field handling
    /// in the base class for this item type.
    /// </summary>
    protected override bool IsLinkSource { get { return true; } }
    protected override bool HasCustomValues { get { return true; } }
    protected override bool HasFields { get { return true; } }
  }
}
