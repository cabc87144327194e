using System;
using System.IO;
using System.Xml.Schema;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Common;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a reference to a screening library. 
    /// For each screening library, we only save the URL information of them,
    /// the exact screening library is determined run-time.
    /// </summary>
    [CmDataContract]
    public class ScreeningLibraryReference : IScreeningLibraryReference, INotifyPropertyChanged, ICmSerializable, ICmExtensibleDataObject, IHashable, ICmFormattedSerializable
    {
        public const string PropertyIsActive = "IsActive";
        public const string PropertyUrl = "Url";

        private bool m_IsActive = false;
        private Uri m_Url = null;

        /// <summary>
        /// Protected constructor, for serialization.
        /// </summary>
        protected ScreeningLibraryReference()
        {
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="url">url of the screening library</param>
        /// <param name="isActive">if the screening library is active or not</param>
        public ScreeningLibraryReference(Uri url, bool isActive)
        {
            m_Url = url;
            m_IsActive = isActive;
        }

        /// <summary>
        /// Internal construction
        /// </summary>
        /// <param name="other">Another IScreeningLibraryReference, which is used to initialize
        /// the new ScreeningLibraryReference.
        /// </param>
        internal ScreeningLibraryReference(IScreeningLibraryReference other)
        {
            // Builds a new Uri from the text with the same absolute or relative kind, so the copy
            // holds its own Uri instance. other.Url must not be null.
            var kind = other.Url.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative;
            m_Url = new Uri(other.Url.ToString(), kind);
            m_IsActive = other.IsActive;
        }

        /// <summary>
        /// Absolute URIs go through ItemName and relative ones through Path, e.g.
        /// "libs/Pesticides.db" gives "Pesticides". A null URL gives an empty string.
        /// </summary>
        private string GetItemNameWithoutExtension(Uri url)
        {
            if (url != null)
            {
                if (url.IsAbsoluteUri)
                {
                    return url.ItemName();
                }
                else
                {
                    return Path.GetFileNameWithoutExtension(url.ToString());
                }
            }
            return string.Empty;
        }

        #region IScreeningLibraryReference Members

        /// <summary>
        /// This screening library is active or not
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "ScreeningLibraryReference_IsActive_DisplayName", DescriptionId = "ScreeningLibraryReference_IsActive_Description", ShortNameId = "ScreeningLibraryReference_IsActive_ShortName")]
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {
                if (m_IsActive != value)
                {
                    m_IsActive = value;
                    NotifyPropertyChanged(PropertyIsActive);
                }
            }
        }

        /// <summary>
        /// URL of screening library.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "ScreeningLibraryReference_Url_DisplayName", DescriptionId = "ScreeningLibraryReference_Url_Description", ShortNameId = "ScreeningLibraryReference_Url_ShortName")]
        public Uri Url
        {
            get { return m_Url; }
            set
            {
                // With no current URL, any value, null included, is stored and announced. An
                // absolute current URL is kept when IsUriMatch accepts the new value, and a
                // relative one only when the new value is equal. Otherwise the value is replaced
                // and listeners are notified.
                if (m_Url != null)
                {
                    if (m_Url.IsAbsoluteUri && UriHelper.IsUriMatch(m_Url, value))
                        return;
                    else
                    {
                        if (!m_Url.IsAbsoluteUri && m_Url == value)
                            return;
                    }
                }
                m_Url = value;
                NotifyPropertyChanged(PropertyUrl);
            }
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Reads the properties from the serialization source.
        /// </summary>
        /// <param name="source">The source to read from.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            string urlStr = source.ReadKnownObject<string>(PropertyUrl, true);
            // RelativeOrAbsolute lets both kinds of text written by WriteTo be read back with
            // their original kind.
            m_Url = new Uri(urlStr, UriKind.RelativeOrAbsolute);
            m_IsActive = source.ReadKnownObject<bool>(PropertyIsActive, true);
        }

        /// <summary>
        /// Writes the properties to the serialization target.
        /// </summary>
        /// <param name="target">The target to write to.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteBoolean(PropertyIsActive, IsActive);
            // Url must be set before writing; ToString is called on it directly.
            target.WriteString(PropertyUrl, Url.ToString());
        }
        #endregion

        #region ICmExtensibleDataObject members
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region IHashable members
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteBool(m_IsActive);
            writer.WriteUri(m_Url);
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method notifies listeners about the change of the value of a property.
        /// This method is not thread safe.
        /// </summary>
        /// <param name="args">Arguments for the notification.</param>
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // Make a copy to protect against case where event handler removes itself at unexpected time.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
                changed(this, args);
        }

        /// <summary>
        /// This method notifies listeners about the change of the value of a property.
        /// This method is not thread safe.
        /// </summary>
        /// <param name="propertyName">Name of property whose value has changed.</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override int GetHashCode()
        {
            int hash = IsActive.GetHashCode();
            if(Url != null && !Url.IsAbsoluteUri)
                hash = hash ^ StringComparer.OrdinalIgnoreCase.GetHashCode(GetItemNameWithoutExtension(Url));
            return hash;
        }

        /// <summary>
        /// Equality needs matching active flags and URLs of the same kind. Absolute URLs are
        /// compared by IsUriMatch, and relative ones by file name without extension ignoring case,
        /// so "libs/A.db" equals "other/a.xml". A null URL on either side, or one absolute and one
        /// relative, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            IScreeningLibraryReference other = obj as IScreeningLibraryReference;
            if (other == null)
            {
                return false;
            }

            if (IsActive != other.IsActive)
            {
                return false;
            }

            if (this.Url != null && other.Url != null)
            {
                if (this.Url.IsAbsoluteUri && other.Url.IsAbsoluteUri)
                {
                    return UriHelper.IsUriMatch(this.Url, other.Url);
                }
                else if (!this.Url.IsAbsoluteUri && !other.Url.IsAbsoluteUri)
                {
                    return string.Equals(this.GetItemNameWithoutExtension(this.Url), this.GetItemNameWithoutExtension(other.Url), StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        public override string ToString()
        {
            if (Url != null)
            {
                if (Url.IsAbsoluteUri)
                {
                    // Unescaping gives readable text, e.g. "%20" becomes a space.
                    return Uri.UnescapeDataString(Url.ToString());
                }
                else
                {
                    return GetItemNameWithoutExtension(Url);
                }
            }
            // With no URL the default object text, the type name, is shown.
            return base.ToString();
        }

        #region ICmFormattedSerializable members
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(ProcessingMethodResources.ScreeningLibraryReference_IsActive_DisplayName, IsActive.ToString());
            // The report shows the URL unescaped, as ToString does for absolute URLs; Url must not
            // be null here.
            target.WriteProperty(ProcessingMethodResources.ScreeningLibraryReference_Url_DisplayName, Uri.UnescapeDataString(Url.ToString()));
        }
        #endregion
    }
}
