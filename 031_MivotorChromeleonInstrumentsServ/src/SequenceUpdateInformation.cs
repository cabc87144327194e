using Mivotor.Chromeleon.Data;
using System;

namespace Mivotor.Chromeleon.Instruments.Server
{
   /// <summary>
   /// Class SequenceUpdateInformation
   /// </summary>
   class SequenceUpdateInformation
   {
      private DataItemUpdateInfo m_SequenceInfo;            

      /// <summary>
      /// Initializes a new instance of the <see cref="SequenceUpdateInformation" /> class.
      /// </summary>
      /// <param name="sequence">The sequence.</param>
      public SequenceUpdateInformation(ISequence sequence)
      {
         // The initial snapshot is taken at construction, so SequenceInfo is never null
         // afterwards.
         if (sequence == null)
         {
            throw new ArgumentNullException(nameof(sequence));
         }

         CollectUpdateInfos(sequence);                              
      }

      /// <summary>
      /// Gets the sequence information.
      /// </summary>
      /// <value>The sequence information.</value>
      public DataItemUpdateInfo SequenceInfo
      {
         get
         {
            return m_SequenceInfo;
         }
      }

      /// <summary>
      /// Collects the update infos for the given sequence.
      /// </summary>
      /// <param name="sequence">The sequence.</param>
      public void CollectUpdateInfos(ISequence sequence)
      {
         if (sequence == null)
         {
            throw new ArgumentNullException(nameof(sequence));
         }

         m_SequenceInfo = new DataItemUpdateInfo(sequence);
      }

      /// <summary>
      /// Updates the data of the given sequence. Returns true if something was updated, false
      /// otherwise.
      /// </summary>
      /// <param name="runningSequence">The running sequence.</param>
      /// <returns><c>true</c> if there was an update, <c>false</c> otherwise.</returns>
      /// <exception cref="System.ArgumentNullException">runningSequence</exception>
      public bool RunningSequenceShouldBeUpdated(ISequence runningSequence)
      {
         // The previous snapshot is saved before the new one replaces it, so the comparison is
         // against the last call, not the original.
         DataItemUpdateInfo oldSequenceInfo = m_SequenceInfo;

         if (runningSequence == null)
         {
            throw new ArgumentNullException(nameof(runningSequence));
         }

         // The snapshot is replaced even when nothing changed, so a second call with the same
         // sequence returns false.
         m_SequenceInfo = new DataItemUpdateInfo(runningSequence);
         // A different Id means another sequence is now running; a different LastTransaction means
         // the same sequence was saved again.
         return (oldSequenceInfo.LastTransaction != SequenceInfo.LastTransaction ||
                 oldSequenceInfo.Id != SequenceInfo.Id);
      }

   }
}
