using System;
using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
  /// <summary>
  /// Helper class for common undo and redo operations.
  /// Sequence ID is used to share unique undo/redo objects between SequenceEditorControl and SequenceChangeHandlers.
  /// A sequence ID can be shared by many SequenceEditorControl instances when that SCO is opened multiple times.
  /// </summary>
  internal static class UndoRedoHelper
  {
    /// <summary>
    /// One history per sequence ID, created on first request and kept until removed; not
    /// synchronized, so access is assumed to stay on one thread.
    /// </summary>
    static Dictionary<Guid, IUndoRedo> m_UndoRedoMapper = new Dictionary<Guid, IUndoRedo>();

    internal static event EventHandler<DataEventArgs<Guid>> UndoRedoCleared
    {
      add
      {
        m_UndoRedoCleared += value;
      }
      remove
      {
        m_UndoRedoCleared -= value;
      }
    }

    /// <summary>
    /// Public backing field of the event; anything holding this field can fire it or overwrite all
    /// subscribers.
    /// </summary>
    internal static EventHandler<DataEventArgs<Guid>> m_UndoRedoCleared;
    internal static void OnUndoRedoCleared(Guid guid)
    {
      // Firing is skipped when nobody has subscribed.
      if (m_UndoRedoCleared != null)
      {
        Mivotor.EventsHelper.EventsHelper.Fire(m_UndoRedoCleared, null, new DataEventArgs<Guid>(guid));
      }
    }

    /// <summary>
    /// Gets the undo redo.
    /// </summary>
    /// <param name="sequenceID">The sequence ID.</param>
    /// <returns>IUndoRedo.</returns>
    internal static IUndoRedo GetUndoRedo(Guid sequenceID)
    {
      // Every editor view of the same sequence gets this same instance, so an undo in one view
      // undoes in all of them.
      if (!m_UndoRedoMapper.ContainsKey(sequenceID))
      {
        m_UndoRedoMapper[sequenceID] = new UndoRedo();
      }
      return m_UndoRedoMapper[sequenceID];
    }

    /// <summary>
    /// Removes the undo redo.
    /// </summary>
    /// <param name="sequenceID">The sequence ID.</param>
    internal static void RemoveUndoRedo(Guid sequenceID)
    {
      // Dropping the history raises no cleared event; a later GetUndoRedo for the ID starts a new,
      // empty history.
      if (m_UndoRedoMapper.ContainsKey(sequenceID))
      {
        m_UndoRedoMapper.Remove(sequenceID);
      }
    }

    /// <summary>
    /// Clears all commands in the undo/redo
    /// </summary>
    /// <param name="sequenceID"></param>
    internal static void ClearUndoRedo(Guid sequenceID)
    {
      // An unknown sequence ID does nothing and raises no event.
      if (m_UndoRedoMapper.ContainsKey(sequenceID) == true)
      {
        (m_UndoRedoMapper[sequenceID] as UndoRedo).Clear();

        OnUndoRedoCleared(sequenceID);
      }
    }

    /// <summary>
    /// Clears the undo/redo commands for this sequence whose target is the given object
    /// </summary>
    /// <param name="sequenceID"></param>
    /// <param name="commandTarget"></param>
    internal static void ClearUndoRedo(Guid sequenceID, IChangeCommandTarget commandTarget)
    {
      if (m_UndoRedoMapper.ContainsKey(sequenceID) == true)
      {
        (m_UndoRedoMapper[sequenceID] as UndoRedo).Clear(commandTarget);

        // Raised even when no command matched the target.
        OnUndoRedoCleared(sequenceID);
      }
    }
  }
}
