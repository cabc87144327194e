/*
 * Holds the list of MS filter entries and the display column widths for a recalculation action
 * that extracts MS channels. Both collections sit behind setters that raise OnPropertyChanged
 * unless the held object Equals the new one. The structured WriteTo stores each filter entry and
 * each column width as its own named sub-target. ReadFrom walks the sub-sources and appends them
 * onto the current collections, so reading into an instance that already holds entries keeps those
 * entries and adds the stored ones after them. The formatted writer and AddToHash use only the
 * filter entries, and DisplayProperties flattens them into numbered label keys.
 */
using Mivotor.Common.Serialization;
using System.Collections.Specialized;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections.Generic;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An <seealso cref="IRCAction">Invariant Recalculation Action</seealso> for extracting MS Channels
    /// </summary>
    [CmDataContract]
    public class ExtractMSChannelAction : IRCAction
    {
        /// <summary>
        /// Sub-target names: ReadFrom matches sub-source names against the first and third, and the
        /// second names the entry object inside each filter sub-target.
        /// </summary>
        public const string PropertyFilterPropertiesInfo = "FilterPropertiesInfo";
        public const string PropertyFilterPropertiesInfoEntry = "FilterPropertiesInfoEntry";
        public const string PropertyFilterColumnSizes = "FilterPropertiesColumnSizes";

        private static List<Type> m_KnownTypeList;
        private FilterPropertiesInfoCollection m_filterProperties;
        /// <summary>
        /// List of filters and some properties
        /// </summary>
        public FilterPropertiesInfoCollection FilterProperties
        {
            get { return m_filterProperties; }
            set
            {
                // While the field is null, any value (null included) is taken with an event;
                // otherwise Equals decides, so assigning null over a collection always replaces
                // it.
                if (m_filterProperties == null)
                {
                    this.m_filterProperties = value;
                    this.OnPropertyChanged("FilterProperties");
                }
                else if (!m_filterProperties.Equals(value))
                {
                    this.m_filterProperties = value;
                    this.OnPropertyChanged("FilterProperties");
                }
            }
        }

        /// <summary>
        /// Column sizes of the filter display
        /// </summary>
        public List<int> ColumnSizes
        {
            get { return m_columnSizes; }
            set
            {
                // List<int> does not override Equals, so another list, even one with the same
                // widths, counts as a change and raises the event. Only assigning the same
                // instance is skipped.
                if (m_columnSizes == null)
                {
                    this.m_columnSizes = value;
                    this.OnPropertyChanged("ColumnSizes");
                }
                else if (!m_columnSizes.Equals(value))
                {
                    this.m_columnSizes = value;
                    this.OnPropertyChanged("ColumnSizes");
                }
            }
        }

        /// <summary>
        /// The field starts as an empty list before any constructor body runs, so the default
        /// constructor leaves ColumnSizes empty rather than null and ReadFrom can append to it.
        /// </summary>
        private List<int> m_columnSizes = new List<int>();

        /// <summary>
        /// Construct with an empty filter list
        /// </summary>
        public ExtractMSChannelAction()
        {
            FilterProperties = new FilterPropertiesInfoCollection();
        }

        public ExtractMSChannelAction(FilterPropertiesInfoCollection filterprops, List<int> columnsizes)
        {
            // The filter field starts null, so this first assignment always stores filterprops and
            // raises the event. ColumnSizes then replaces the initial empty list with columnsizes,
            // null included.
            this.FilterProperties = filterprops;
            this.ColumnSizes = columnsizes;
        }

        /// <summary>
        /// Built on the first call and reused afterwards; lists the collection type and its entry
        /// type.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>() {
                    typeof(FilterPropertiesInfoCollection), 
                    typeof(FilterPropertiesInfoEntry)
                };
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// <see cref="IRCAction.Name"/>
        /// </summary>
        public override Mivotor.Chromeleon.Common.DataTypes.StringValue Name
        {
            get
            {
                return new Mivotor.Chromeleon.Common.DataTypes.StringValue(
                    new Mivotor.Chromeleon.Common.DataTypes.TypeString(
                        255, ProcessingMethodResources.IRCActionName_ExtractMSChannel, false, true, false));
            }
        }

        /// <summary>
        /// <see cref="IRCAction.ActionType"/>
        /// </summary>
        public override IRCActionType ActionType
        {
            get
            {
                return IRCActionType.ExtractMSChannel;
            }
        }

        /// <summary>
        /// <see cref="IRCAction.DisplayProperties"/>
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            get
            {
                OrderedDictionary dict = new OrderedDictionary();
                // Keys start with a 1-based entry number so that the same labels from different
                // entries don't collide: two entries give keys "1:" plus each label, then "2:"
                // plus each label. Each entry adds six keys, or seven when smoothing is on.
                for(int i = 0; i < FilterProperties.Count; i++)
                {
                    FilterPropertiesInfoEntry entry = FilterProperties[i];
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_Trace), entry.Trace);
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_Precursor), entry.Precursor);
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_MassRange), entry.Range);
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_Filter), entry.FilterName);
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_ChannelName), entry.ChannelName);
                    dict.Add(string.Format("{0}:{1}", (i + 1), ProcessingMethodResources.IRC_EXMS_Smoothing), entry.SmoothingParams.SmoothingAlgorithm);
                    // The point count only means something when an algorithm is chosen, so with
                    // None that key is left out.
                    if(entry.SmoothingParams.SmoothingAlgorithm != RawData.SmoothingAlgorithm.None)
                    {
                        dict.Add(string.Format("{0}:{1}", (i+1), ProcessingMethodResources.IRC_EXMS_SmoothingPoints), entry.SmoothingParams.SmoothingPoints);
                    }
                }
                return dict;
            }
        }

        #region Serialization code

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // Only the filter collection goes into the formatted output; column widths are written
            // only by the structured WriteTo.
            target.WriteObject(PropertyFilterPropertiesInfo, FilterProperties);
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            // Sub-sources are handled in stored order, so entries come back in the order WriteTo
            // wrote them. A sub-source with any other name is skipped.
            IEnumerable<ICmSerializationSource> subsources = source.SubSources;
            foreach(ICmSerializationSource src in subsources)
            {
                if(src.Name == ExtractMSChannelAction.PropertyFilterPropertiesInfo)
                {
                    // FilterPropertiesInfo entry
                    FilterPropertiesInfoEntry dataEntry = src.ReadKnownObject<FilterPropertiesInfoEntry>(ExtractMSChannelAction.PropertyFilterPropertiesInfoEntry, true);
                    // The entry is appended to the current collection; nothing clears it first.
                    FilterProperties.Add(dataEntry);
                }
                if(src.Name == ExtractMSChannelAction.PropertyFilterColumnSizes)
                {
                    // Column size property
                    int columnsize;
                    // Each width sub-source holds one integer written under an empty name,
                    // matching the structured WriteTo below.
                    src.ReadInteger(string.Empty, out columnsize, true);
                    ColumnSizes.Add(columnsize);
                }
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            foreach(FilterPropertiesInfoEntry filterInfo in FilterProperties)
            {
                // Every entry gets a new sub-target with the same name, so the reader tells
                // entries apart only by their position.
                target.AddSubTarget(PropertyFilterPropertiesInfo).WriteObject(PropertyFilterPropertiesInfoEntry, filterInfo);
            }

            foreach(int columSize in ColumnSizes)
            {
                target.AddSubTarget(PropertyFilterColumnSizes).WriteInteger(string.Empty, columSize);
            }

        }

        #endregion

        public override object Clone()
        {
            // The clone gets its own collection, entries and list, so changes to it leave this
            // action unchanged.
            FilterPropertiesInfoCollection filters = null;
            if (this.FilterProperties != null)
            {
                filters = new FilterPropertiesInfoCollection();
                foreach (FilterPropertiesInfoEntry filterInfo in this.FilterProperties)
                {
                    filters.Add(new FilterPropertiesInfoEntry(filterInfo));
                }
            }
            // A null ColumnSizes stays null; otherwise the widths are copied into a new list
            // before the constructor stores it.
            List<int> sizes = this.ColumnSizes == null ? null : new List<int>(this.ColumnSizes);
            return new ExtractMSChannelAction(filters, sizes);
        }

        public override void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            // Column widths are left out of the hash, so two actions that differ only in widths
            // hash alike.
            writer.WriteObject(this.Name);
            writer.WriteObject(this.FilterProperties);
        }

        public override void Update(IRCAction other)
        {
            ExtractMSChannelAction cast = other as ExtractMSChannelAction;
            if (cast != null)
            {
                // Both collections are taken by reference from other, so a later change to either
                // list shows in both actions.
                this.FilterProperties = cast.FilterProperties;
                this.ColumnSizes = cast.ColumnSizes;
            }
        }
    }
}
