using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The costs of a run.
    /// </summary>
    [DataContract]
    public class Costs
    {
        [DataMember]
        public double? Value { get; set; }

        [DataMember]
        public string Currency { get; set; }

        /// <summary>
        /// Both fields are a nullable double and a string, so copying them gives a fully
        /// independent object.
        /// </summary>
        public Costs DeepCopy()
        {
            return new Costs()
                {
                    Value = this.Value,
                    Currency = this.Currency
                };
        }
    }

    /// <summary>
    /// Represents extensible data values for a data item.
    /// </summary>
    [DataContract]
    public partial class ExtensibleItemData : ICloneable
    {
        #region Constants

        /// <summary>
        /// Property user status.
        /// </summary>
        public const string PropertyUserStatus = "CM.UserStatus";

        /// <summary>
        /// Property costs value.
        /// </summary>
        public const string PropertyCostsValue = "CM.Costs.Value";

        /// <summary>
        /// Property costs currency.
        /// </summary>
        public const string PropertyCostsCurrency = "CM.Costs.Currency";

        /// <summary>
        /// Property file Name.
        /// </summary>
        public const string PropertyFileName = "CM.FileName";

        /// <summary>
        /// Property user data.
        /// </summary>
        public const string PropertyUserData = "CM.UserData";

        /// <summary>
        /// Property storage type.
        /// </summary>
        public const string PropertyLocation = "CM.Location";

        /// <summary>
        /// Property fraction collector alarm.
        /// </summary>
        public const string PropertyAlarm = "CM.FractionCollector.Alarm";

        /// <summary>
        /// Property fraction collector time.
        /// </summary>
        public const string PropertyTime = "CM.FractionCollector.Time";

        /// <summary>
        /// Property fraction collector type.
        /// </summary>
        public const string PropertyStype = "CM.FractionCollector.Type";

        /// <summary>
        /// Property fraction collector row and column.
        /// </summary>
        public const string PropertyRowcolumn = "CM.FractionCollector.RowColumn";

        /// <summary>
        /// Property fraction collector tray name.
        /// </summary>
        public const string PropertyTrayname = "CM.FractionCollector.TrayName";

        /// <summary>
        /// Property fraction collector vial id.
        /// </summary>
        public const string PropertyVial = "CM.FractionCollector.VialID";

        /// <summary>
        /// Property Load By
        /// </summary>
        public const string PropertyLoadBy = "CM.Fractioncollector.LoadedBy";

        /// <summary>
        /// Tag for XML version 1.0
        /// </summary>
        public const string ExtensibleDataV10Xml = "Torrerix_ExtensibleData_V1_0";

        #region Schema constants

        /// <summary>
        /// Schema name for the loaded by.
        /// </summary>
        public const string PropertySchemaLoadedBy = "LoadedBy";

        #endregion // Schema constants

        #endregion // Constants

        #region Public Methods

        /// <summary>
        /// Gets the Extensible Value corresponding with the given property from the ExtensibleValue table
        /// </summary>
        /// <param name="propertyName">the Id to look for</param>
        /// <returns>Returns the Extensible Value if it exists; return null or it does not.</returns>
        public object this[string propertyName]
        {
            get
            {
                // A missing name and a stored null both yield null. A null name throws from the
                // dictionary.
                object value;
                TryGetValue(propertyName, out value);
                return value;
            }
        }

        /// <summary>
        /// Gets tries to get the value for a extensible property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        /// <returns>True if the method succeeded otherwise false.</returns>
        public bool TryGetValue(string propertyName, out object value)
        {
            return this.m_Values.TryGetValue(propertyName, out value);
        }

        /// <summary>
        /// Adds a new EXTENSIBLEVALUE record to the collection unless it already has one with the given Property ID
        /// </summary>
        /// <param name="propertyName">the id of the data that needs to be added</param>
        /// <param name="value">the object of data that needs to be added</param>
        /// <returns>Returns true is the data has been added; return false if there was a duplicate with the member data corresponds id</returns>
        public bool TryAdd(String propertyName, object value)
        {
            // Keys ignore case: if CM.UserStatus is present, TryAdd of cm.userstatus returns
            // false.
            if (this.m_Values.ContainsKey(propertyName))
            {
                return false;
            }

            // A null value is not stored but still reports true, so a later TryAdd for the same
            // name also succeeds.
            if (value != null)
            {
                this.m_Values[propertyName] = value;
            }

            return true;
        }

        /// <summary>
        /// Sets the value for the given property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        public void SetValue(string propertyName, object value)
        {
            // Unlike TryAdd, this overwrites an existing value and stores null. After a null is
            // stored, TryGetValue returns true with a null value.
            this.m_Values[propertyName] = value;
        }

        #endregion

        #region Protected Variables

        /// <summary>
        /// Member variables which hold all the data for the RunExtensibleData
        /// </summary>
        [DataMember]
        protected Dictionary<String, object> m_Values;

        #endregion

        #region Constructors Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibleItemData"/> class. 
        /// Constructor a new collection given a list of Extensible Values
        /// </summary>
        public ExtensibleItemData()
        {
            // Property names compare case-insensitively. The copy constructor sets the same
            // comparer.
            this.m_Values = new Dictionary<String, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibleItemData"/> class. 
        /// Constructor a new collection given a list of Extensible Values
        /// </summary>
        /// <param name="extensibleValues">list which will be added to the Collection</param>
        public ExtensibleItemData(IEnumerable<ExtensibleValueRecord> extensibleValues)
            : this()
        {
            // A null record list gives an empty collection.
            if (extensibleValues != null)
            {
                foreach (ExtensibleValueRecord record in extensibleValues)
                {
                    // The first record for a name wins. Later records with the same name, in any
                    // case, are ignored.
                    TryAdd(record.PropertyName, record.Value);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibleItemData"/> class.
        /// Deep copy constructor.
        /// </summary>
        /// <param name="other">Object to clone.</param>
        public ExtensibleItemData(ExtensibleItemData other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // The extension data reference is shared, not deep-copied.
            ExtensionData = other.ExtensionData;
            this.m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach (KeyValuePair<string, object> otherValue in other.m_Values)
            {
                object obj;
                // ICloneable values are cloned. Other values, such as strings and boxed numbers,
                // are shared with the source.
                var cloner = otherValue.Value as ICloneable;
                if (cloner != null)
                {
                    obj = cloner.Clone();
                }
                else
                {
                    obj = otherValue.Value;
                }

                this.m_Values.Add(otherValue.Key, obj);
            }
        }

        public virtual object Clone()
        {
            return new ExtensibleItemData(this);
        }
 
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the user status.
        /// </summary>
        [IgnoreDataMember]
        public string UserStatus
        {
            get
            {
                // The cast throws InvalidCastException if a non-string is stored. A missing value
                // gives an empty string.
                String userStatus = (String)this[PropertyUserStatus];
                return userStatus ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets the costs.
        /// </summary>
        /// <value>The costs.</value>
        [IgnoreDataMember]
        public Costs Costs
        {
            get
            {
                // A new Costs is built on each get, so changing its fields does not change the
                // stored values.
                var costs = new Costs();

                if (TryGetValue(PropertyCostsValue, out object dbValue))
                {
                    // Unboxing works only for a stored double or null. A stored decimal or int
                    // throws InvalidCastException.
                    costs.Value = (double?)dbValue;
                }

                if (TryGetValue(PropertyCostsCurrency, out object currency))
                {
                    costs.Currency = (string)currency;
                }

                return costs;
            }
        }

        /// <summary>
        /// Gets the user data.
        /// </summary>
        [IgnoreDataMember]
        public String UserData
        {
            get
            {
                String userData = (String)this[PropertyUserData];
                return userData ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets the FilePath.
        /// </summary>
        [IgnoreDataMember]
        public String FileName
        {
            get
            {
                String filePath = (String)this[PropertyFileName];
                return filePath ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets the storage Type.
        /// </summary>
        [IgnoreDataMember]
        public Int32 Location
        {
            get
            {
                // Unboxing needs a boxed Int32, so a stored long or short throws
                // InvalidCastException. A missing value gives 0.
                if (this[PropertyLocation] != null)
                {
                    return (Int32)this[PropertyLocation];
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the alarm.
        /// </summary>
        [IgnoreDataMember]
        public Int32 Alarm
        {
            get
            {
                // A missing alarm gives 0. A stored value must be a boxed Int32.
                return (Int32)(this[PropertyAlarm] ?? 0);
            }
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        [IgnoreDataMember]
        public Decimal Time
        {
            get
            {
                // The fallback is a decimal literal because unboxing a boxed int or double to
                // Decimal would throw.
                return (Decimal)(this[PropertyTime] ?? 0.0M);
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        [IgnoreDataMember]
        public Int32 Type
        {
            get
            {
                // A missing type gives 0. A stored value must be a boxed Int32.
                return (Int32)(this[PropertyStype] ?? 0);
            }
        }

        /// <summary>
        /// Gets the row column.
        /// </summary>
        [IgnoreDataMember]
        public String RowColumn
        {
            get
            {
                return (String)(this[PropertyRowcolumn] ?? String.Empty);
            }
        }

        /// <summary>
        /// Gets the tray name.
        /// </summary>
        [IgnoreDataMember]
        public String TrayName
        {
            get
            {
                return (String)(this[PropertyTrayname] ?? String.Empty);
            }
        }

        /// <summary>
        /// Gets the vial.
        /// </summary>
        [IgnoreDataMember]
        public Int32 Vial
        {
            get
            {
                // A missing vial gives 0. A stored value must be a boxed Int32.
                return (Int32)(this[PropertyVial] ?? 0);
            }
        }
        
        #endregion
    }
}
