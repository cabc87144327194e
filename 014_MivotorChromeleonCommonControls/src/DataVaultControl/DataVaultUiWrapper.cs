using System;
using System.Globalization;
using System.IO;
using System.Net;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    /// <summary>
    /// Wrapper class of the data vault item for UI.
    /// </summary>
    public class DataVaultUiWrapper
    {
        private readonly Uri m_Url;
        private readonly string m_Hostname;

        /// <summary>
        /// Not readonly because CheckAvailability may fill it in later for items built without a
        /// type.
        /// </summary>
        private DataSourceType m_Type;
        private readonly string m_DisplayName;

        private bool m_IsUnknownDataSourceType;

        /// <summary>
        /// Create a null item
        /// </summary>
        public DataVaultUiWrapper()
          : this(null, null)
        {
        }

        /// <summary>
        /// Create a data vault item with a URI without a specified 
        /// ExtendedDataVaultType.
        /// </summary>
        /// <param name="uri">Uri of data vault item.</param>
        public DataVaultUiWrapper(Uri uri)
          : this(uri, null)
        {
        }

        /// <summary>
        /// Create a data vault item with a URI and explicit 
        /// ExtendedDataVaultType.
        /// </summary>
        /// <param name="uri">Uri of the data vault item.</param>
        /// <param name="type">Type of the data vault source the item belongs to.</param>
        public DataVaultUiWrapper(Uri uri, ExtendedDataVaultType type)
        {
            m_Url = uri;
            // A host matching this machine (case-insensitive, current culture) shows only the item
            // name; any other host gets an upper-cased host prefix and a backslash, e.g. host
            // "lab2" with item "Vault1" gives "LAB2\Vault1". CheckAvailability relies on this
            // layout.
            m_DisplayName = (null == uri ? Properties.Resources.None
              : (String.Equals(Dns.GetHostName(), uri.Host, StringComparison.CurrentCultureIgnoreCase)
                ? String.Format("{0}", uri.ItemName())
                : String.Format("{0}\\{1}", uri.Host.ToUpper(), uri.ItemName())));

            m_Hostname = (null == uri ? null : uri.Host);

            if (type != null)
            {
                m_Type = type.DataSourceType;
                m_IsUnknownDataSourceType = false;
            }
            else
            {
                // m_Type keeps its default value until CheckAvailability resolves it, so Type is
                // meaningful only while this flag is false.
                m_IsUnknownDataSourceType = true;
            }
        }

        /// <summary>
        /// Gets the wrapped Uri.
        /// </summary>
        public Uri Url
        {
            get { return m_Url; }
        }

        /// <summary>
        /// Gets the hostname.
        /// </summary>
        public string Hostname
        {
            get
            {
                return m_Hostname;
            }
        }

        /// <summary>
        /// Gets the data source type of the wrapped item.
        /// </summary>
        public DataSourceType Type
        {
            get { return m_Type; }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        /// <summary>
        /// Gets a value indicating whether the item 
        /// has a valid DataSourceType.
        /// </summary>
        public bool IsUnknownDataSourceType
        {
            get { return m_IsUnknownDataSourceType; }
        }

        /// <summary>
        /// Checks if the item is on local host.
        /// </summary>
        /// <returns>True if it is on local host, otherwise false.</returns>
        public bool IsLocal()
        {
            if (!String.IsNullOrEmpty(Hostname))
            {
                // Matches "localhost" or this machine's name.
                return Hostname.ToLower(CultureInfo.InvariantCulture).CompareTo("localhost") == 0 ||
                    Environment.MachineName.ToLower(CultureInfo.InvariantCulture).CompareTo(Hostname) == 0;
            }
            // A null item (no Url) counts as local; a Url with an empty host is rejected.
            if (null != m_Url)
            {
                throw new ArgumentException("Hostname must be set.");
            }
            return true;
        }

        /// <summary>
        /// Makes sure the data source type is known (by accessing the server)
        /// </summary>
        public void CheckAvailability()
        {
            // Does nothing once the type is known. The type stays unknown if the host is null, the
            // source name is not on the host, or the server cannot be reached.
            if (m_IsUnknownDataSourceType)
            {
                try
                {
                    if (Hostname != null)
                    {
                        var host = ItemCache.RootItem.GetHost(Hostname);

                        // Sortkey may be wrong, determine datasource by name in the display name
                        var sourceName = DisplayName;
                        // Takes the text after the first separator, which undoes the host prefix
                        // added in the constructor: "LAB2\Vault1" gives "Vault1". Local names have
                        // no prefix, so the whole name is looked up. This assumes
                        // Path.DirectorySeparatorChar is the backslash, as it is on Windows.
                        var firstSep = DisplayName.IndexOf(Path.DirectorySeparatorChar);
                        if (firstSep != -1)
                        {
                            sourceName = DisplayName.Substring(firstSep + 1);
                        }
                        if (host.DataSources.ContainsKey(sourceName))
                        {
                            m_Type = host.DataSources[sourceName].Type;
                            m_IsUnknownDataSourceType = false;
                        }
                    }
                }
                catch (DataAdapterException)
                {
                    // Datasource may have been removed or is inaccessible - cannot decide 
                    // on proper type. The request will fail in this case later.
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    // Cannot contact the source - cannot decide on proper type.
                    // The request will fail in this case later.
                }
            }
        }

        /// <summary>
        /// Check if the item is a null item.
        /// </summary>
        /// <returns>True if the item is null, otherwise false.</returns>
        public bool IsNullItem()
        {
            return m_Url == null;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current one.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="T:System.Object"/> to compare with the current one.
        /// </param>
        /// <returns>
        /// True if the specified <see cref="T:System.Object"/> is equal to the
        /// current one, otherwise false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var wrapper = obj as DataVaultUiWrapper;
            if (wrapper == null)
            {
                return false;
            }
            else
            {
                // Equality uses only host and display name, so wrappers that differ in Type or
                // known/unknown state compare equal.
                return String.Equals(this.Hostname, wrapper.Hostname)
                    && String.Equals(this.DisplayName, wrapper.DisplayName);
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/> instance 
        /// instance.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR of the same two fields Equals compares keeps equal items hashing equally; a null
            // field adds nothing, so a null item hashes to 0.
            int result = 0;
            if (Hostname != null)
            {
                result ^= Hostname.GetHashCode();
            }
            if (DisplayName != null)
            {
                result ^= DisplayName.GetHashCode();
            }
            return result;
        }
    }
}
