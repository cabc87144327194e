namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    using System;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Represents a wrapper for an enumeration value, used to access independent serialization method for the value.
    /// </summary>
    [CmDataContract(ContractName = "DownloadMode")]
    internal class DownloadType : ICmSerializable, IComparable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadType"/> class.
        /// </summary>
        public DownloadType() : this(DownloadMode.Url)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadType"/> class.
        /// </summary>
        /// <param name="downloadMode">Mode for the DownloadType</param>.
        public DownloadType(DownloadMode downloadMode)
        {
            // The parameterless constructor passes DownloadMode.Url, so Url is the default.
            this.Value = downloadMode;
        }

        /// <summary>
        /// Gets or sets the value of the download mode.
        /// </summary>
        public DownloadMode Value { get; set; }

        /// <summary>
        /// Writes object to the given target.
        /// </summary>
        /// <param name="target">The target to which the object is to be written.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Writes the enum member name rather than its number, so renaming a DownloadMode
            // member breaks reading previously stored values.
            target.WriteString(null, this.Value.ToString());
        }

        /// <summary>
        /// Reads object from the given source.
        /// </summary>
        /// <param name="source">The source from which the object is read.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            string text;
            // Reads the stored name back as text.
            source.ReadString(null, out text, false);

            try
            {
                // Enum.Parse also accepts numeric strings, so a number outside the defined members
                // is accepted as is.
                this.Value = (DownloadMode)Enum.Parse(typeof(DownloadMode), text);
            }
            catch (ArgumentNullException)
            {
                // A missing (null) value falls back to Url instead of failing the read.
                this.Value = DownloadMode.Url;
            }
            catch (ArgumentException)
            {
                // An unrecognized name also falls back to Url, so unknown future modes degrade to
                // Url.
                this.Value = DownloadMode.Url;
            }
        }

        /// <summary>
        /// Compares the specified object with this DownloadMode object.
        /// </summary>
        /// <param name="obj">The object to be compared with this instance.</param>
        /// <returns>
        /// 0 if obj is equal to this object, 
        /// n greater than 0 if obj is not greater than this object, 
        /// n less than 0 if obj is greater than this object.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if obj is null.</exception>
        /// <exception cref="ArgumentException">Thrown if obj is a different type.</exception>
        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                var other = obj as DownloadType;
                if (other != null)
                {
                    // Orders by the underlying enum value. For example, if this is 2 and other is
                    // 1, the result is 1.
                    if (other.Value == this.Value)
                    {
                        return 0;
                    }

                    if (other.Value <= this.Value)
                    {
                        return 1;
                    }

                    return -1;
                }

                // Any object that is not a DownloadType, including other enum wrappers, throws.
                throw new ArgumentException("obj");
            }

            throw new ArgumentNullException("obj");
        }
    }
}
