using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo.Mementos
{
  /// <summary>
  /// Implements a memento (<see cref="IMemento"/>) for changing the <see cref="UnavailabilitySchedule"/> of a <see cref="IExtendedInstrumentManagementData"/>
  /// </summary>
  public class ChangeUnvailabilitySchedule : IMemento<UnavailabilitySchedule>
  {
    /// <summary>
    /// Both schedules are stored by reference; Restore copies the content of m_ChangedData into its
    /// target rather than handing the instance over.
    /// </summary>
    private readonly UnavailabilitySchedule m_OldData;

    private readonly UnavailabilitySchedule m_ChangedData;

    /// <summary>
    /// Create a memento for changing the UnavailabilitySchedule from <param name="oldData"/> to <param name="changedData"/>
    /// </summary>
    public ChangeUnvailabilitySchedule(UnavailabilitySchedule oldData, UnavailabilitySchedule changedData)
    {
      m_OldData = oldData;
      m_ChangedData = changedData;
    }

    /// <summary>
    /// Sets the value in <see cref="m_ChangedData"/> at the given target.
    /// </summary>
    public IMemento<UnavailabilitySchedule> Restore(UnavailabilitySchedule target)
    {
      if (target == null)
        throw new ArgumentNullException("target");

      // Preserve the redone version to return it - we want to enable undoing the redo.
      IMemento<UnavailabilitySchedule> redoMemento = new ChangeUnvailabilitySchedule(m_ChangedData, m_OldData);

      // Copies through a serialize and deserialize round trip, so the target gets its own state
      // instead of sharing objects with the memento.
      CmDataWriter dataWriter = new CmDataWriter();
      m_ChangedData.WriteTo(dataWriter.Target);
      CmDataReader dataReader = new CmDataReader(dataWriter.XmlDocument, new Type[] { typeof(UnavailabilitySchedule) });

      target.ReadFrom(dataReader.Source);
      return redoMemento;
    }
  }
}
