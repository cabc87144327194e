/*
 * Maps DateTime values to DbType.DateTime parameters. Each outgoing value is cut down to a whole
 * multiple of the tick granularity given at construction. Null becomes DBNull on the way out, and
 * DBNull read back becomes null.
 */
using System;
using System.Data;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="DateTime"/> type with specified granularity expressed in ticks.
    /// </summary>
    internal class CommandTypeDateTimeWithGranularityConverter : CommandTypeConverter
    {
        #region constructors

        public CommandTypeDateTimeWithGranularityConverter(long granularity)
        {
            Granularity = granularity;
        }

        #endregion

        #region CommandTypeConverter overrides

        public override Type ApplicationType
        {
            get { return typeof(DateTime); }
        }

        public override Type CommandType
        {
            get { return typeof(DateTime); }
        }

        public override DbType DbType
        {
            get { return DbType.DateTime; }
        }

        public override object ConvertToDatabase(object value)
        {
            if (value == null)
                return DBNull.Value;

            // Integer division truncates: with granularity 10, ticks 123456789 become 123456780.
            // The new DateTime has DateTimeKind.Unspecified, and the granularity must be nonzero
            // for the division.
            return new DateTime(((DateTime) value).Ticks/Granularity*Granularity);
        }

        public override object ConvertFromDatabase(object value)
        {
            if (value is DBNull)
                return null;

            // Values read back are returned as they are, without rounding.
            return value;
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, " Granularity:{0}", Granularity);
        }

        #endregion

        #region properties

        private long Granularity { get; set; }

        #endregion
    }
}
