/*
 * Keeps a chromatogram's manual component assignments and applies them to its peaks. A time lookup
 * accepts an assignment only within a tolerance of 1/600 of the query. Creating an assignment
 * first removes whatever assignment already sits at that time, and all of this runs inside an
 * UpdateScope on the owner's chromatogram. AssignToPeaks walks the list in order, asks the peak
 * list for a peak at each assignment's time while passing the peaks already taken, and builds each
 * matched peak's ComponentAssignment from the components of the chromatogram's channel. A shared,
 * permanently empty implementation is exposed through Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    internal class ManualComponentAssignmentList : ChromatogramModelItemList<IManualComponentAssignment>, IManualComponentAssignmentList, ICmFormattedSerializable
    {
        #region Nested Types

        /// <summary>
        /// This list is always empty: time searches find nothing, Count is 0, IndexOf gives -1 and
        /// enumeration yields no items.
        /// </summary>
        private class NullManualComponentAssignmentList : IManualComponentAssignmentList
        {
            public IManualComponentAssignment FindAssignmentForTime(double retentionTime)
            {
                return null;
            }

            public int Count { get { return 0; } }

            public int IndexOf(IManualComponentAssignment peak)
            {
                return -1;
            }

            public IManualComponentAssignment this[int index]
            {
                get { return m_Items[0]; }
            }

            public IEnumerator<IManualComponentAssignment> GetEnumerator()
            {
                return m_Items.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return m_Items.GetEnumerator();
            }

            private readonly List<IManualComponentAssignment> m_Items = new List<IManualComponentAssignment>();
        }

        #endregion

        #region Fields

        private static NullManualComponentAssignmentList s_EmptyList;

        #endregion

        #region Properties

        /// <summary>
        /// The empty list is created on first access and then reused, so later callers get the same
        /// instance.
        /// </summary>
        public static IManualComponentAssignmentList Empty
        {
            get
            {
                if (s_EmptyList == null)
                {
                    s_EmptyList = new NullManualComponentAssignmentList();
                }
                return s_EmptyList;
            }
        }

        #endregion

        #region Constructors

        internal ManualComponentAssignmentList(ChromatogramModel model)
            : base(model)
        {
        }

        #endregion

        #region IEvaluatedComponentAssignments Members

        /// <summary>
        /// <see cref="IManualComponentAssignmentList.FindAssignmentForTime"/>
        /// </summary>
        public IManualComponentAssignment FindAssignmentForTime(double retentionTime)
        {
            const double maxAccuracy = 1.0 / 600; // max 0.1 s

            // Starting the running minimum at the tolerance means only assignments strictly closer
            // than 1/600 qualify, and the strict < keeps the earlier of two equally close ones.
            // For example, with assignments at 2.000 and 2.001 and a query at 2.0015, the
            // differences 0.0015 and 0.0005 both qualify and 2.001 is returned; a query at 2.01
            // returns null.
            double lowestReferenceTimeDifference = maxAccuracy;
            IManualComponentAssignment result = null;

            foreach (var assignment in this)
            {
                double referenceTimeDifference = Math.Abs(retentionTime - assignment.ReferenceTime);
                if (referenceTimeDifference < lowestReferenceTimeDifference)
                {
                    lowestReferenceTimeDifference = referenceTimeDifference;
                    result = assignment;
                }
            }

            return result;
        }

        public void CreateAssignment(IPeak peak, IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // This delegates with the component's copied Guid, so creating an assignment from a
            // component and from its Guid behaves the same.
            CreateAssignment(peak, component.CopiedId);
        }

        public void CreateAssignment(IPeak peak, Guid assignedComponentCopiedId)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            using (var scope = new UpdateScope(Owner.Chromatogram))
            {
                double referenceTime = peak.ReferenceTime;
                // Whatever sits at this peak's time is removed first. If that was this component's
                // own assignment, it is already gone before the lookup below, and a fresh one is
                // added instead of moved.
                IManualComponentAssignment assignmentAtSameTime = FindAssignmentForTime(referenceTime);
                if (assignmentAtSameTime != null)
                {
                    Remove(assignmentAtSameTime);
                }

                // Looking up by Guid keeps this overload from duplicating a component: an existing
                // assignment is moved to the new time. For example, a component assigned at 3.0
                // and then set on a peak at 4.2 ends with a single assignment at 4.2.
                ManualComponentAssignment existingAssignment = FindAssignmentForComponent(assignedComponentCopiedId);
                if (existingAssignment == null)
                {
                    // New
                    existingAssignment = new ManualComponentAssignment(referenceTime, assignedComponentCopiedId);
                    Add(existingAssignment);
                }
                else
                {
                    // Move to new time
                    existingAssignment.ReferenceTime = referenceTime;
                }
            }
        }

        public void CreateAssignment(IPeak peak, string arbitraryName)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            if (arbitraryName == null)
            {
                throw new ArgumentNullException("arbitraryName");
            }
            using (var scope = new UpdateScope(Owner.Chromatogram))
            {
                double referenceTime = peak.ReferenceTime;
                // Times are replaced the same way as in the Guid overload. Name-only assignments
                // are never merged, so the same name can appear at several times.
                IManualComponentAssignment assignmentAtSameTime = FindAssignmentForTime(referenceTime);
                if (assignmentAtSameTime != null)
                {
                    Remove(assignmentAtSameTime);
                }

                // Always new because this assignment has no AssignedComponentCopiedId
                ManualComponentAssignment assignment = new ManualComponentAssignment(referenceTime, arbitraryName);
                Add(assignment);
            }
        }

        #endregion

        #region Implementation Methods

        internal void AssignToPeaks(PeakList peaks, bool frozen)
        {
            // With no assignments, the peaks' ComponentAssignment values are left as they are.
            if (Count == 0)
            {
                return;
            }

            // This set collects the peaks already given an assignment in this pass. It is passed
            // to every lookup and grows after each hit.
            HashSet<IPeak> alreadyUsedPeaks = new HashSet<IPeak>();
            IList<IComponent> possibleComponents = GetPossibleComponents(peaks);
            // The cast requires every item to be a ManualComponentAssignment; any other
            // implementation throws InvalidCastException here and in the other loops of this
            // class.
            foreach (ManualComponentAssignment assignment in this)
            {
                Peak peak = (Peak)peaks.GetPeakByReferenceTime(assignment.ReferenceTime, alreadyUsedPeaks);
                if (peak != null)
                {
                    alreadyUsedPeaks.Add(peak);
                    // This replaces whatever assignment the peak held; frozen is handed through
                    // unchanged.
                    peak.ComponentAssignment = assignment.CreateComponentAssignment(possibleComponents, frozen);
                }
            }
        }

        private static IList<IComponent> GetPossibleComponents(PeakList peaks)
        {
            // The result is null when the peak list has no owner, the owner has no chromatogram or
            // there is no processing method. CreateComponentAssignment then falls back to its own
            // processing-method lookup or to the name.
            IList<IComponent> possibleComponents = null;

            IChromatogram chromatogram = peaks.Owner != null ? peaks.Owner.Chromatogram : null;
            IProcessingMethod method = chromatogram != null ? chromatogram.ProcessingMethod : null;
            if (method != null)
            {
                possibleComponents = method.GetComponentsOfChannel(ChannelHelpers.GetChannel(chromatogram));
            }

            return possibleComponents;
        }

        private ManualComponentAssignment FindAssignmentForComponent(Guid copiedId)
        {
            // The first match in list order is returned. Name-only assignments carry Guid.Empty,
            // so a Guid.Empty argument matches them.
            return (ManualComponentAssignment)this.FirstOrDefault(assignment => assignment.AssignedComponentCopiedId == copiedId);
        }

        private ManualComponentAssignment FindAssignmentForComponent(IComponent component)
        {
            // A null component counts as unassigned, so IsAssigned(null) is false.
            if (component == null)
            {
                return null;
            }
            return FindAssignmentForComponent(component.CopiedId);
        }

        private bool IsAssigned(IComponent component)
        {
            return FindAssignmentForComponent(component) != null;
        }

        internal bool IsAssigned(Guid copiedId)
        {
            return FindAssignmentForComponent(copiedId) != null;
        }

        internal IList<IComponent> GetNotAssignedComponents(IProcessingMethod method, IChannel channel)
        {
            // Returns the channel's components that have no assignment carrying their copied Guid.
            // Name-only assignments never exclude a component, even when the names agree.
            return method.GetComponentsOfChannel(channel).Where(component => !IsAssigned(component)).ToList();
        }

        internal void AddTimeOffsetToAllReferenceTimes(double offset)
        {
            foreach (ManualComponentAssignment assignment in this)
            {
                // Times are shifted in place; for example, an offset of -0.25 moves 5.0 to 4.75.
                // Later time lookups match the shifted values.
                assignment.ReferenceTime += offset;
            }
        }

        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// <see cref="ICmFormattedSerializable.WriteTo"/>
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (ManualComponentAssignment assigment in this)
            {
                // The reference time is written with invariant culture, so 2.5 becomes "2.5" in
                // any locale. It is passed as the third argument alongside the assignment itself.
                target.WriteObject(Resources.XML_MANUAL_ASSIGNMENT_DISPLAY_NAME, assigment, assigment.ReferenceTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        #endregion

        internal IEnumerable<IManualComponentAssignment> CreateClones()
        {
            // This is a lazy iterator: each clone is made only as the caller enumerates, from the
            // list's state at that moment, and each clone is detached from its original.
            foreach (ManualComponentAssignment assignment in this)
            {
                yield return (IManualComponentAssignment) assignment.Clone();
            }
        }

    }
}
