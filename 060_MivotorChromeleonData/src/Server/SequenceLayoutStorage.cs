/*
 * Maps sequence layout version data to four database columns by adding bindings to the inherited
 * VersionColumnBindings, pairing each column with a SequenceLayoutTransferData property name. The
 * overrides give the item type and the empty transfer object, and report that layouts have fields.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SequenceLayoutStorage : DataItemStorage
  {
    public SequenceLayoutStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages,
      SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
      : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
    {
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutUseBracketAfterSequenceHeaderColumn, nameof(SequenceLayoutTransferData.UseBracketAfterSequenceHeader)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutMaxBracketsColumn, nameof(SequenceLayoutTransferData.MaxBrackets)));
      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutMaxSamplesPerBracketColumn, nameof(SequenceLayoutTransferData.MaxSamplesPerBracket)));

      VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceLayoutNumberOfAlternatingBrackets, nameof(SequenceLayoutTransferData.NumberOfAlternatingBrackets)));
    }

    public override ItemTypeId ItemType { get { return ItemTypeId.SequenceLayout; } }
    protected override VersionTransferData CreateEmptyVersionTransferData()
    {
      return new SequenceLayoutTransferData();
    }
    /// <summary>
    /// Only HasFields is overridden here, so the link-source and custom-value flags keep whatever
    /// DataItemStorage defines.
    /// </summary>
    protected override bool HasFields { get { return true; } }
  }
}
