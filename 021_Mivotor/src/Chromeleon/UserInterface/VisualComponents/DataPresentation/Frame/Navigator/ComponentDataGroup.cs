/*
 * Builds the data tree behind the component navigator. A group is either a leaf holding components
 * or a group of groups holding subgroups; the constructor that is called sets which list exists
 * and leaves the other null. The static factories turn a flat component sequence into one root
 * group captioned with the navigator name. One factory builds a single leaf sorted by retention.
 * One groups the components by their group name, and one groups them by identification status.
 * ComponentCount walks the tree to total the components in every leaf below a group.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class ComponentDataGroup
    {
        /// <summary>
        /// Fixed by the constructor that was called; it decides whether m_Components or m_Groups is
        /// used.
        /// </summary>
        bool m_IsGroupOfGroups;
        string m_Text;
        private List<ComponentData> m_Components;
        private List<ComponentDataGroup> m_Groups;

        /// <summary>
        /// Creates a leaf group; a null component sequence gives an empty list, and the sequence is
        /// copied, so a deferred query runs here.
        /// </summary>
        public ComponentDataGroup(string text, IEnumerable<ComponentData> components)
        {
            m_Text = text;
            m_IsGroupOfGroups = false;
            if (components == null)
            {
                m_Components = new List<ComponentData>();
            }
            else
            {
                m_Components = new List<ComponentData>(components);
            }
        }

        /// <summary>
        /// Creates a group of groups; a null sequence gives an empty list.
        /// </summary>
        public ComponentDataGroup(string text, IEnumerable<ComponentDataGroup> groups)
        {
            m_Text = text;
            m_IsGroupOfGroups = true;

            if (groups == null)
            {
                m_Groups = new List<ComponentDataGroup>();
            }
            else
            {
                m_Groups = new List<ComponentDataGroup>(groups);
            }
        }

        public bool IsGroupOfGroups { get { return m_IsGroupOfGroups; } }
        /// <summary>
        /// Null for a group of groups, just as Groups is null for a leaf; check IsGroupOfGroups
        /// first.
        /// </summary>
        public IEnumerable<ComponentData> Components { get { return m_Components; } }
        public IEnumerable<ComponentDataGroup> Groups { get { return m_Groups; } }

        public string Text { get { return m_Text; } set { m_Text = value; } }

        /// <summary>
        /// For a group of groups this recurses into every subgroup, so a root over subgroups of 2
        /// and 3 components reports 5.
        /// </summary>
        public int ComponentCount
        {
            get
            {
                if (m_IsGroupOfGroups)
                {
                    if (m_Groups == null)
                    {
                        return 0;
                    }

                    var nComponents = 0;

                    foreach (var group in m_Groups)
                    {
                        nComponents += group.ComponentCount;
                    }

                    return nComponents;

                }
                else
                {
                    if (m_Components == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return m_Components.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one subgroup per group name, in first-seen order, each sorted by retention,
        /// followed by a subgroup for components without a group. For example, A in X, B with no
        /// group, C in Y and D in X give X holding A and D, then Y holding C, then the unassigned
        /// group holding B.
        /// </summary>
        public static ComponentDataGroup ComponentDataGroupedByGroup(IEnumerable<ComponentData> components)
        {
            // Make the component list and scan for components in unassigned group
            var hasComponentsSansGroup = false;
            // Group names are collected in first-seen order, and that order sets the order of the
            // subgroups.
            var groupNames = new List<string>();
            foreach (var component in components)
            {
                if (string.IsNullOrEmpty(component.Component.Group))
                {
                    hasComponentsSansGroup = true;
                    continue;
                }
                if (!groupNames.Contains(component.Component.Group))
                {
                    groupNames.Add(component.Component.Group);
                }
            }

            var listOfGroups = new List<ComponentDataGroup>(groupNames.Count); //Size here for performance optimization
            foreach (var groupName in groupNames)
            {
                // The names are then matched against each component's group value ignoring case,
                // using the current culture.
                var componentsInGroup =
                    from component in components
                    where component.Component.Group.Value.Equals(value: groupName,
                        comparisonType: System.StringComparison.CurrentCultureIgnoreCase)
                    select component;
                // Materialized before sorting, so the ordering below runs over a fixed list.
                var groupList = new List<ComponentData>(componentsInGroup);
                // orderby is a stable sort, so components with equal retention keep their input
                // order.
                var componentsInGroupSortedByRetention = from component in groupList
                                                         orderby component.Component.Retention
                                                         select component;
                listOfGroups.Add(new ComponentDataGroup(text: groupName, components: componentsInGroupSortedByRetention));
            }

            // The unassigned subgroup is added only when at least one component had no group, and
            // it always comes last.
            if (hasComponentsSansGroup)
            {
                var componentsInGroup =
                    from component in components
                    where string.IsNullOrEmpty(component.Component.Group.Value)
                    select component;
                var groupList = new List<ComponentData>(componentsInGroup);
                var componentsInGroupSortedByRetention = from component in groupList
                                                         orderby component.Component.Retention
                                                         select component;
                listOfGroups.Add(new ComponentDataGroup(text: Resources.NO_GROUP_ASSIGNED, components: componentsInGroupSortedByRetention));
            }

            return new ComponentDataGroup(text: Resources.NAME_CAPTION_COMPONENT_NAVIGATOR, groups: listOfGroups);
        }

        /// <summary>
        /// Produces at most eight subgroups in the fixed order Confirmed, Detected, NotConfirmed,
        /// ScoringFailed, NotDetected, None, NotExpected, ScorePending. Statuses with no components
        /// are left out, and so is any status outside these eight.
        /// </summary>
        public static ComponentDataGroup ComponentDataGroupedByIdentificationStatus(IEnumerable<ComponentData> componentList)
        {
            // Within each status group, components keep their input order and are not sorted by
            // retention.
            var groupedComponentList = componentList.GroupBy(component => component.IdentificationStatus);
            var componentGroupList = new List<ComponentDataGroup>();

            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.Confirmed);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.Detected);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.NotConfirmed);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.ScoringFailed);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.NotDetected);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.None);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.NotExpected);
            AddComponentGroupIfNotEmpty(componentGroupList, groupedComponentList, IdentificationStatus.ScorePending);

            return new ComponentDataGroup(text: Resources.NAME_CAPTION_COMPONENT_NAVIGATOR, groups: componentGroupList);
        }

        /// <summary>
        /// Adds the grouping for the given status, captioned with its localized name, and does
        /// nothing if no component has that status.
        /// </summary>
        private static void AddComponentGroupIfNotEmpty(List<ComponentDataGroup> componentGroupList, IEnumerable<IGrouping<IdentificationStatus, ComponentData>> groupedComponentList, IdentificationStatus identificationStatus)
        {
            var componentGroup = groupedComponentList.FirstOrDefault(group => group.Key == identificationStatus);
            if (componentGroup != null)
            {
                componentGroupList.Add(new ComponentDataGroup(identificationStatus.ToLocalizedCaptionName(), componentGroup));
            }
        }

        /// <summary>
        /// Wraps every component in one leaf group, sorted by ascending retention.
        /// </summary>
        public static ComponentDataGroup FlatComponentDataGroup(IEnumerable<ComponentData> components)
        {
            List<ComponentData> componentTempList;
            IEnumerable<ComponentData> componentListSortedByRetention;

            componentTempList = new List<ComponentData>(components);
            componentListSortedByRetention = from component in componentTempList
                                             orderby component.Component.Retention
                                             select component;
            return new ComponentDataGroup(text: Resources.NAME_CAPTION_COMPONENT_NAVIGATOR, components: componentListSortedByRetention);
        }

    }
}
