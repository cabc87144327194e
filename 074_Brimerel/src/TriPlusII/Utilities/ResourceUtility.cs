using System;
using System.Drawing;
using TriPlusII.Common;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Looks up the translated texts and images of this assembly's resource table by key (see
    /// <see cref="Brimerel.TriPlusII.Definitions.ResourceKeys"/>).
    /// </summary>
    public static class ResourceUtility
    {
        /// <summary>
        /// The text for the key in the current UI culture, or null when the table has no such key.
        /// </summary>
        public static string GetString(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.Culture);
        }

        /// <summary>
        /// The image for the key, or null when the table has no such key.
        /// </summary>
        public static Image GetImage(string key)
        {
            return Resources.ResourceManager.GetObject(key, Resources.Culture) as Image;
        }
    }
}
