/*
 * Converts between import plugin wrappers and the strings shown in a PropertyGrid drop-down, which
 * offers an "All Types" entry followed by one entry per plugin from the addin manager. Each plugin
 * is shown as its name followed by its extensions in parentheses. Reading a string back takes the
 * text before " (" and looks that name up among the same plugins.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Linq;

using Mivotor.Chromeleon.Common;

using Brimerel.DataImport.Utilities;


namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Allows the ImportPlugins to be displayed in a PropertyGrid's list.
    /// </summary>
    internal class PluginConverter : TypeConverter
    {
        // Fields ------------------------------------------------------------------------------

        // All available import plugins.
        private readonly System.Collections.Generic.IEnumerable<IImportPluginInfo> m_Plugins;


        #region Ctor

        public PluginConverter()
        {
            // The plugin list is taken from the service locator when the converter is created, and
            // every later conversion uses that same reference.
            ImportAddinManager addinManager = ServiceLocator.GetService<ImportAddinManager>();
            m_Plugins = addinManager.GetImportPlugins();
        }

        #endregion


        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                var type = value.ToString();
                // Only text that contains " (" is treated as a plugin entry; for "Foo (csv;txt)"
                // the index is 3 and the name is "Foo".
                var index = type.IndexOf(" (", StringComparison.InvariantCulture);
                if (index != -1)
                {
                    var name = type.Substring(0, index);
                    // If no plugin has that name, the wrapper is built around null rather than
                    // falling back to AllTypes.
                    var plugin = m_Plugins.Where(p => p.Name == name).FirstOrDefault();
                    return new ImportPluginWrapper(plugin);
                }
            }

            // If no match is found, return "All Types"
            return ImportPluginWrapper.AllTypes;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            var type = value as ImportPluginWrapper;
            if (type != null)
            {
                var plugin = type.Plugin;
                if (plugin != null)
                {
                    var extensions = new StringBuilder();
                    foreach (var extension in plugin.Extensions)
                        extensions.AppendFormat("{0};", extension);
                    // Each extension gets a trailing ';' and the last one is trimmed, so
                    // extensions "csv" and "txt" render as "Foo (csv;txt)".
                    var extensionString = extensions.ToString().TrimEnd(';');
                    return string.Format("{0} ({1})", plugin.Name, extensionString);
                }
            }

            // If no match is found, return "All Types"
            return Properties.Resources.PluginConverter_ConvertTo_All_Types;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            System.Collections.IList typeList = new System.Collections.ArrayList();

            // AllTypes is listed first, followed by the plugins in their enumeration order.
            typeList.Add(ImportPluginWrapper.AllTypes);
            foreach (var plugin in m_Plugins)
            {
                typeList.Add(new ImportPluginWrapper(plugin));
            }

            return new StandardValuesCollection(typeList);
        }

        /// <summary>
        /// Returning true makes the grid offer only these standard values as a drop-down instead of
        /// accepting free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
