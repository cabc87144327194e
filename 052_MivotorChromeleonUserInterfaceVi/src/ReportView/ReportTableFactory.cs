/*
 * Builds report table creators from an XML configuration file that sits beside the assembly. On
 * the first read of Instance, each Table element is registered with the base factory by id,
 * assembly, class and display name, and the element itself is kept as the entry's tag. Category
 * ids and their display names are kept in a separate map. The static helpers all go through
 * Instance, and they read category and cm6 ids back from the stored XML nodes. Creation failures
 * are wrapped in a resource message, except unknown-id errors, which the printer layout path turns
 * into an UnknownReportTable placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Resources;
using System.Reflection;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Unknown;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    public class ReportTableFactory : ObjectWithTypeIDClassFactory<IReportTableCreator>
    {
        /// <summary>
        /// The name has no extension and is combined with the assembly's directory in
        /// LoadConfigFile.
        /// </summary>
        private const string ConfigFileName = "Mivotor.ReportView.Tables";
        /// <summary>
        /// Maps category id to display name; LoadConfigFile replaces it on each call.
        /// </summary>
        private Dictionary<string, string> m_CategoryNames;

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static ReportTableFactory m_FactoryInstance = null;

        public void LoadConfigFile()
        {
            // The directory of Location is tried first; CodeBase is used only if the file is not
            // found there.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            XmlDocument configFile = new XmlDocument();
            try
            {
                configFile.Load(Path.Combine(path, ConfigFileName));
            }
            catch (FileNotFoundException)
            {
                // If the file is also missing here, this second Load throws, and the exception
                // leaves LoadConfigFile.
                path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                configFile.Load(Path.Combine(path, ConfigFileName));
            }

            // Each Table element needs id, assembly, class and name attributes, because every
            // Value is read without a null check.
            XmlNodeList tableNodes = configFile.SelectNodes("ReportView/Tables/Table");
            if (tableNodes != null)
            {
                foreach (XmlNode tableNode in tableNodes)
                {
                    // Passing the whole node as the tag lets GetCustomAttributeValue and
                    // MatchesCm6TableId read extra attributes and child elements later.
                    RegisterObject(
                        tableNode.Attributes["id"].Value,
                        tableNode.Attributes["assembly"].Value,
                        tableNode.Attributes["class"].Value,
                        tableNode.Attributes["name"].Value,
                        tableNode);
                }
            }
			
            // Dictionary.Add throws ArgumentException if two Category elements share an id.
            m_CategoryNames = new Dictionary<string, string>();
            XmlNodeList categoryNodes = configFile.SelectNodes("ReportView/Categories/Category");
            if (categoryNodes != null)
            {
                foreach (XmlNode categoryNode in categoryNodes)
                {
                    string id = categoryNode.Attributes["id"].Value;
                    string name = categoryNode.Attributes["name"].Value;
                    m_CategoryNames.Add(id,name);
                }
            }
        }


        /// <summary>
        /// The first read constructs the factory and loads the configuration, and later reads
        /// return that same object.
        /// </summary>
        public static ReportTableFactory Instance
        {
            get
            {
                if (m_FactoryInstance == null)
                {
                    m_FactoryInstance = new ReportTableFactory();
                    m_FactoryInstance.LoadConfigFile();
                }
                return m_FactoryInstance;
            }
        }

        public static IEnumerable<string> AllTableTypeIds
        {
            get
            {
                List<string> typeIds = new List<string>();
                if (Instance.RegisteredObjects != null)
                {
                    foreach (CreateInfo info in Instance.RegisteredObjects)
                    {
                        typeIds.Add(info.Id);
                    }
                }
                return typeIds;
            }
        }

        /// <summary>
        /// Tables with no category attribute add the empty string as a category.
        /// </summary>
        public static IEnumerable<string> AllCategoryIds
        {
            get
            {
                List<string> categoryIds = new List<string>();
                if (Instance.RegisteredObjects == null)
                {
                    return categoryIds;
                }
                foreach (CreateInfo info in Instance.RegisteredObjects)
                {
                    string category = GetCategory(info);
                    // IndexOf keeps each category once, in the order it is first seen among the
                    // registered tables.
                    if (categoryIds.IndexOf(category) < 0)
                    {
                        categoryIds.Add(category);
                    }
                }
                return categoryIds;
            }
        }

        /// <summary>
        /// Falls back to defaultValue at each missing step: no info, a tag that is not an XmlNode,
        /// or no attribute with that name.
        /// </summary>
        private static string GetCustomAttributeValue(CreateInfo info, string attributeName, string defaultValue)
        {
            if (info == null)
            {
                return defaultValue;
            }
            XmlNode tableConfig = info.Tag as XmlNode;
            if (tableConfig == null)
            {
                return defaultValue;
            }
            XmlAttribute customAttr = tableConfig.Attributes[attributeName];
            if (customAttr == null)
            {
                return defaultValue;
            }
            return customAttr.Value;
        }

        private static string GetCategory(CreateInfo info)
        {
            return GetCustomAttributeValue(info, "category", string.Empty);
        }

        /// <summary>
        /// A non-empty cm6id attribute decides the match on its own; for example, cm6id="A" matches
        /// only "A", and any Cm6Ids/Id children are ignored. Only when that attribute is absent or
        /// empty are the child Id elements compared, using exact invariant-culture equality.
        /// </summary>
        private static bool MatchesCm6TableId(CreateInfo info, string cm6Id)
        {
            string idAttr = GetCustomAttributeValue(info, "cm6id", string.Empty);
            if (idAttr != string.Empty)
            {
                return idAttr.Equals(cm6Id, StringComparison.InvariantCulture);
            }
            XmlNode tableConfig = info.Tag as XmlNode;
            IEnumerable<XmlNode> idNodes = tableConfig.SelectNodes("Cm6Ids/Id").OfType<XmlNode>();
            return idNodes.Any(idNode => idNode.InnerText.Equals(cm6Id, StringComparison.InvariantCulture));
        }
        
        /// <summary>
        /// Unknown ids are rethrown unchanged so callers can tell them apart. Any other failure
        /// becomes a plain Exception whose text holds only typeId and the original message.
        /// </summary>
        public static IReportTableCreator CreateReportTableCreator(string typeId)
        {
            try
            {
                return Instance.CreateObject(typeId, null);
            }
            catch (UnknownObjectTypeIdException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(Properties.Resources.ERR_TABLE_CREATION_FAILED, typeId, e.Message));
            }
        }

        public static IReportTable CreateReportTable(string typeId, IDataPresentationEnvironment environment, Guid guid) 
        {
            IReportTableCreator creator = CreateReportTableCreator(typeId);
            return creator.CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// Only an unknown id is replaced by an UnknownReportTable; other creation errors
        /// propagate. Each call passes a fresh Guid.
        /// </summary>
        public static IPrinterLayoutPresentationReportTable CreatePrinterLayoutReportTable(string tableId, IDataPresentationEnvironment environment)
        {
            IReportTable table;
            try
            {
                table = CreateReportTable(tableId, environment, Guid.NewGuid());
            }
            catch (UnknownObjectTypeIdException)
            {
                table = new UnknownReportTable(tableId);
            }
            return new PrinterLayoutReportTable(table);
        }

        public static string GetTableTypeName(string tableId)
        {
            return Instance.DisplayName(tableId);
        }

        /// <summary>
        /// Falls back to the category id itself when the configuration gives it no name.
        /// </summary>
        public static string GetTableCategoryName(string categoryId)
        {
            if (Instance.m_CategoryNames.ContainsKey(categoryId))
            {
                return Instance.m_CategoryNames[categoryId];
            }
            return categoryId;
        }

        public static string GetTableTypeCatagory(string tableId)
        {
            // A null or empty id returns the empty string without a factory lookup.
            if (string.IsNullOrEmpty(tableId))
            {
                return string.Empty;
            }
            return GetCategory(Instance.GetObjectInfo(tableId));
        }


        /// <summary>
        /// Passing the empty string lists the tables that have no category attribute.
        /// </summary>
        public static IEnumerable<string> GetReportTablesTypesByCategory(string categoryId)
        {
            List<string> typeIds = new List<string>();
            if (Instance.RegisteredObjects != null)
            {
                foreach (CreateInfo info in Instance.RegisteredObjects)
                {
                    string category = GetCategory(info);
                    if (categoryId == category)
                    {
                        typeIds.Add(info.Id);
                    }
                }
            }
            return typeIds;
        }

        /// <summary>
        /// Returns the first match in RegisteredObjects order, or the empty string if no entry
        /// matches.
        /// </summary>
        public string Cm6TableIdToTableId(string cm6tableId)
        {
            foreach (CreateInfo info in RegisteredObjects)
            {
                if (MatchesCm6TableId(info, cm6tableId))
                {
                    return info.Id;
                }
            }
            return string.Empty;
        }

        public static Image GetTableImage(string tableId)
        {
            // The table id is used directly as the resource name. A missing resource, or one that
            // is not an Image, yields null.
            ResourceManager rm = new ResourceManager(typeof (Properties.Resources));

            return rm.GetObject(tableId) as Image;
        }

    }
}
