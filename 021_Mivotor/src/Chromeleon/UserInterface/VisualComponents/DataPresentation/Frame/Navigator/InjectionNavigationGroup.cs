using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
    /// <summary>
    /// represents group of injections, either a group of groups of injection, or a single group of injections - must be one type or the other, i.e. never a mix of groups and injections
    /// </summary>
    public class InjectionNavigationGroup {
        bool m_IsGroupOfGroups;
        string m_Text;

        // one or the other is non-null, not both
        List<InjectionData> m_Injections;
        List<InjectionNavigationGroup> m_Groups;

        /// create group from text and injections
        public InjectionNavigationGroup(string text, IEnumerable<IInjection> injections) {
            m_Text = text;
            m_IsGroupOfGroups = false;
            // Always non-null for a group of injections, even when the input is null; null items
            // in the input are dropped.
            m_Injections = new List<InjectionData>();

            if (injections != null) {
                // Replaces the list allocated just above; both are empty, so the result is the
                // same.
                m_Injections = new List<InjectionData>();
                foreach (IInjection injection in injections) {
                    if (null != injection) {
                        m_Injections.Add(new InjectionData(injection));
                    }
                }
            }
        }

        /// create group from text and injections
        public InjectionNavigationGroup(string text, IEnumerable<InjectionData> injections) {
            m_Text = text;
            m_IsGroupOfGroups = false;

            if (null == injections) {
                m_Injections = new List<InjectionData>();
                return;
            }
            // Copies the sequence so later changes to the caller's collection do not alter the
            // group; null items are kept.
            m_Injections = new List<InjectionData>(injections);
        }

        /// create group from text and groups
        public InjectionNavigationGroup(string text, IEnumerable<InjectionNavigationGroup> groups) {
            m_Text = text;
            m_IsGroupOfGroups = true;

            if (null == groups) {
                m_Groups = new List<InjectionNavigationGroup>();
                return;
            }
            // Copied list; nested groups themselves are shared, not copied.
            m_Groups = new List<InjectionNavigationGroup>(groups);
        }

        /// true if this is a group of groups, i.e. m_Groups will be valid, m_Injections will be null, reverse is also true
        public bool IsGroupOfGroups {
            get {
                return m_IsGroupOfGroups;
            }
        }

        /// group of injections (if this group is a group of groups then null), where IsGroupOfGroups == false
        public IEnumerable<InjectionData> Injections {
            get {
                // The live list is returned, so callers casting it can change the group's
                // contents.
                return m_Injections;
            }
        }

        /// group of groups (if this group is a group of injections then null), where IsGroupOfGroups == true
        public IEnumerable<InjectionNavigationGroup> Groups {
            get {
                return m_Groups;
            }
        }

        /// text/header text for group
        public string Text {
            get {
                return m_Text;
            }

            set {
                m_Text = value;
            }
        }

        /// get count of injections recursively in this group
        public int InjectionCount {
            // Counts leaf injections at any depth, e.g. two subgroups of 3 and 4 give 7; nested
            // group headers are not counted.
            get {
                if (m_IsGroupOfGroups) {
                    if (null == m_Groups) {
                        return 0;
                    }
                    // count sub injections recursively
                    int count = 0;
                    foreach (InjectionNavigationGroup group in m_Groups) {
                        count += group.InjectionCount;
                    }
                    return count;
                }

                // else just count the injections directly under this group
                if (null == m_Injections) {
                    return 0;
                }
                return m_Injections.Count;
            }
        }

        /// recursively add all injections in this group to the given list
        void AddAllInjectionsTo(List<IInjection> list) {
            if (m_IsGroupOfGroups) {
                if (null != m_Groups) {
                    // handle recursively
                    foreach (InjectionNavigationGroup group in m_Groups) {
                        group.AddAllInjectionsTo(list);
                    }
                }
            }
            else {
                // else just add the injections directly under this group
                if (null != m_Injections) {
                    foreach (InjectionData injection in m_Injections) {
                        // InjectionData items created without an injection add null entries.
                        list.Add(injection.Injection);
                    }
                }
            }
        }

        /// <summary>
        /// recursively get all injections in this group, e.g. useful for counting injections in a group
        /// </summary>
        /// <returns></returns>
        public IList<IInjection> RecursivelyGetAllInjections() {
            // A new list each call, so callers may change it without affecting the group.
            List<IInjection> results = new List<IInjection>();
            AddAllInjectionsTo(results);
            return results;
        }
    }
}
