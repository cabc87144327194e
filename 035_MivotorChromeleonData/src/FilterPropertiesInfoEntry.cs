/*
 * Holds the settings of one filter channel: trace, precursor, range, filter name, channel name,
 * whether the channel name was edited, and smoothing parameters. It writes these in a formatted
 * form, writes and reads them in a keyed form, feeds them to a hash, and copies itself through a
 * copy constructor. The formatted form flattens the smoothing settings into two properties, while
 * the keyed form stores them as one nested object that ReadFrom reads back.
 */
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class FilterPropertiesInfoEntry : ICmFormattedSerializable, ICmSerializable, IHashable, ICloneable
    {
        #region Constants

        private const string PropertyTrace = "Trace";
        private const string PropertyPrecursor = "Precursor";
        private const string PropertyRange = "Range";
        private const string PropertyFilterName = "FilterName";
        private const string PropertyChannelName = "ChannelName";
        private const string PropertyChannelNameEdited = "ChannelNameEdited";
        private const string PropertySmoothingParameters = "SmoothingParameters";

        public string Trace;
        public string Precursor;
        public string Range;
        public string FilterName;
        public string ChannelName;
        public bool ChannelNameEdited;
        /// <summary>
        /// Starts as its own SmoothingParameters, so a new entry never has null smoothing settings.
        /// ReadFrom replaces this object instead of filling it.
        /// </summary>
        public SmoothingParameters SmoothingParams = new SmoothingParameters();

        /// <summary>
        /// Strings are shared, since strings cannot change. The smoothing settings are copied value
        /// by value into this entry's own object, so changing a copy's smoothing leaves the source
        /// untouched.
        /// </summary>
        public FilterPropertiesInfoEntry(FilterPropertiesInfoEntry fpie)
        {
            Trace = fpie.Trace;
            Precursor = fpie.Precursor;
            Range = fpie.Range;
            FilterName = fpie.FilterName;
            ChannelName = fpie.ChannelName;
            ChannelNameEdited = fpie.ChannelNameEdited;
            SmoothingParams.SmoothingAlgorithm = fpie.SmoothingParams.SmoothingAlgorithm;
            SmoothingParams.SmoothingPoints = fpie.SmoothingParams.SmoothingPoints;
        }

        public FilterPropertiesInfoEntry()
        {
        }
        #endregion

        #region IICSerializability

        /// <summary>
        /// Write the object in formatted way that is intended to be visible to the 
        /// user (e.g. by using Notepad or similar tools). 
        /// </summary>
        /// <param name="target">Where to write it to.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(PropertyTrace, Trace);
            target.WriteProperty(PropertyPrecursor, Precursor);
            target.WriteProperty(PropertyRange, Range);
            target.WriteProperty(PropertyFilterName, FilterName);
            target.WriteProperty(PropertyChannelName, ChannelName);
            target.WriteProperty(PropertyChannelNameEdited, ChannelNameEdited.ToString());
            // The smoothing algorithm is written by name and the point count with the invariant
            // culture, as two flat properties instead of a nested object.
            target.WriteProperty("SmoothingParametersMethod", SmoothingParams.SmoothingAlgorithm.ToString());
            target.WriteProperty("SmoothingParametersPoints", SmoothingParams.SmoothingPoints.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Read the parameters in from a serialized instance.
        /// </summary>
        /// <param name="source"></param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Each value is read into a local and then assigned to its field. The keyed WriteTo
            // below writes the same names in the same order.
            string tracestring;
            source.ReadString(PropertyTrace, out tracestring, true);
            Trace = tracestring;

            string precursorstring;
            source.ReadString(PropertyPrecursor, out precursorstring, true);
            Precursor = precursorstring;

            string rangestring;
            source.ReadString(PropertyRange, out rangestring, true);
            Range = rangestring;

            string filternamestring;
            source.ReadString(PropertyFilterName, out filternamestring, true);
            FilterName = filternamestring;

            string channelnamestring;
            source.ReadString(PropertyChannelName, out channelnamestring, true);
            ChannelName = channelnamestring;

            bool channelnameedited;
            source.ReadBoolean(PropertyChannelNameEdited, out channelnameedited, true);
            ChannelNameEdited = channelnameedited;

            // ReadObject fills the new SmoothingParameters in place, and that object then replaces
            // the field.
            SmoothingParameters smoothingparameters = new SmoothingParameters();
            source.ReadObject<SmoothingParameters>(PropertySmoothingParameters, smoothingparameters, true);
            SmoothingParams = smoothingparameters;
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(PropertyTrace, Trace);
            target.WriteString(PropertyPrecursor, Precursor);
            target.WriteString(PropertyRange, Range);
            target.WriteString(PropertyFilterName, FilterName);
            target.WriteString(PropertyChannelName, ChannelName);
            target.WriteBoolean(PropertyChannelNameEdited, ChannelNameEdited);
            target.WriteObject(PropertySmoothingParameters, SmoothingParams);
        }

        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// The CmDataContract attribute names this method. The list is built on the first call and
        /// holds SmoothingParameters, the nested type in the keyed data.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>
                                       {
                                           typeof (SmoothingParameters)
                                       };

            }

            return m_KnownTypeList;
        }
        #endregion IICSerializability

        #region IHashable
        public void AddToHash(IHashWriter writer)
        {
            // Every field goes into the hash in a fixed order, with the smoothing settings last as
            // a nested object.
            writer.WriteString(Trace);
            writer.WriteString(Precursor);
            writer.WriteString(Range);
            writer.WriteString(FilterName);
            writer.WriteString(ChannelName);
            writer.WriteBool(ChannelNameEdited);
            writer.WriteObject(SmoothingParams);
        }
        #endregion

        public object Clone()
        {
            // Clone goes through the copy constructor, so the clone also gets its own smoothing
            // object.
            FilterPropertiesInfoEntry fpie = new FilterPropertiesInfoEntry(this);
            return fpie;
        }
    }
}
