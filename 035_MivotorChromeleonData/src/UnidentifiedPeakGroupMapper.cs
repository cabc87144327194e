using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Mapper for the unidentified peak groups
    /// </summary>
    internal class UnidentifiedPeakGroupMapper : PeakIdentificationMapper
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="UnidentifiedPeakGroupMapper"/> class.
        /// </summary>
        /// <param name="connectionAdapter">The connection adapter.</param>
        public UnidentifiedPeakGroupMapper(DbConnectionAdapter connectionAdapter) :
            base(connectionAdapter, typeof(IUnidentifiedPeakGroup))
        {
            //extend the column mappings by the mapping for the specific properties of the unidentified peak group
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupStartTimeColumn, "StartTime.UncheckedValue"));
            // The property paths go through UncheckedValue, so the stored start and end times are
            // read and written without the checked accessor.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupEndTimeColumn, "EndTime.UncheckedValue"));
        }

        #endregion Construction

        #region Public Functions

        /// <summary>
        /// Gets the item list from the processing method data
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public override IList GetItemList(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Any other ItemData subtype is rejected rather than returning an empty list, so a
            // mapper wired to the wrong data fails loudly.
            var methodData = data as ProcessingMethodData;
            if (methodData == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType,
                    typeof(ProcessingMethodData)));
            }

            // The returned list is the live collection on the method data, not a copy.
            return methodData.UnidentifiedPeakGroups;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Creates a new item.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="copiedId">The id of the copied item.</param>
        /// <param name="relativeId">The relative id.</param>
        /// <returns>
        /// The newly created item.
        /// </returns>
        protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
        {
            // Both ids and the relative id are passed through unchanged; the mapper adds no
            // defaults.
            return new UnidentifiedPeakGroup(id, copiedId, relativeId);
        }

        /// <summary>
        /// Gets the attached custom fields
        /// </summary>
        /// <param name="data">The data object from which to get the custom fields.</param>
        /// <returns>
        /// A list of key-value pairs where the key is the corresponding table name in the database.
        /// </returns>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Because this is an iterator, the null and type checks run only when the caller
            // starts enumerating, not when the method is called.
            var peakIdentification = data as IPeakIdentification;
            if (peakIdentification == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.UnexpectedParameterType, typeof(IPeakIdentification)));
            }
            // The key names the custom field table for unidentified peak groups; exactly one
            // collection is yielded.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>(
                "UnidentifiedPeakGroups.CustomFieldCollection", peakIdentification.CustomFieldValues);
        }

        /// <summary>
        /// Sets the item links
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="links">The link in transfer objects from which to set the item links.</param>
        protected override void SetLinks(ISimpleItem item, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links)
        {
            // Base links are set first so the common peak identification references exist before
            // the calibration component is resolved.
            base.SetLinks(item, links);

            var unidentifiedPeakGroup = item as IUnidentifiedPeakGroup;
            // The group must already be attached to its parent list, since the component is looked
            // up in that list's ComponentList.
            var filledList = unidentifiedPeakGroup.Parent as IUnidentifiedPeakGroupList;

            ItemLinkTransferData calibrationComponentLink =
                ItemLinkHelper.GetCheckedLink(links, LinkUsage.CalibrationDetectionComponent, LinkType.Reference);

            //set missing calibration component reference
            if (calibrationComponentLink is ItemLinkTransferData)
            {
                // Find calibration component
                var calibrationComponent = filledList.ComponentList.FirstOrDefault(
                    component => component.Id == calibrationComponentLink.TargetId);

                // if calibration component was not found
                if (calibrationComponent == null)
                {
                    // A link whose target is not among the list's components is treated as corrupt
                    // data rather than silently left unset.
                    throw new DataException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.TargetComponentNotFound, LinkUsage.CalibrationDetectionComponent));
                }

                // The component is resolved by id only after loading, which is why it is described
                // as a missing reference.
                unidentifiedPeakGroup.CalibrationType.CalibrationComponent = calibrationComponent;
            }
        }

        #endregion
    }
}
