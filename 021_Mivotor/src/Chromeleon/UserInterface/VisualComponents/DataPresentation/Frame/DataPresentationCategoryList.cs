/*
 * Reads an XML category configuration and creates one category object per Category element through
 * reflection. It keeps those objects in the list itself, while a private list holds a record for
 * each element. LoadConfigFile first looks for the file next to the executing assembly and falls
 * back to the assembly's code base directory. The directory where the file is found is also where
 * each category's assembly is looked up. An element whose categoryid is NonTargetedMSProcessing is
 * loaded only when the license service grants that feature. A category that fails to load does not
 * stop the loop; it becomes a placeholder category carrying the error text.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Xml;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using log4net;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// The base list holds the category objects in document order, minus any skipped elements.
    /// </summary>
    internal class DataPresentationCategoryList : List<IDataPresentationCategory>
    {
        #region Constants

        private const string CategoryConfigFileName = "Mivotor.Datapresentation.Categories";

        #endregion

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataPresentationEnvironment));

        #region Private Functions

        /// <summary>
        /// Per-element records kept alongside the base list. LoadConfigFile clears them at its
        /// start.
        /// </summary>
        private List<CategoryItem> CategoryList
        {
            get { return m_CategoryList; }
            set { m_CategoryList = value; }
        }
        #endregion

        #region public Function

        public void LoadConfigFile(IDataPresentationEnvironment environment, string fileName)
        {
            CategoryList.Clear();
            // first try the current application directory 
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fileNameWithPath = Path.Combine(path, fileName);

            XmlDocument document = new XmlDocument();
            try
            {
                // XmlDocument.Load throws FileNotFoundException when the file is absent, which
                // starts the fallback below. Other load errors, such as malformed XML, leave
                // LoadConfigFile.
                document.Load(fileNameWithPath);
            }
            catch (FileNotFoundException ex)
            {
                // if file is not found try the current directory of our DLL
                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                // Converts the code base, which is given as a URI, into a local directory path.
                // path keeps this value and is later passed to every CategoryItem as the assembly
                // directory.
                path = new Uri(path).LocalPath;
                fileNameWithPath = Path.Combine(path, fileName);
                // If the file is missing here too, this second Load throws out of LoadConfigFile.
                document.Load(fileNameWithPath);
                // The first failure is logged only after the fallback load has succeeded.
                s_Log.Error(ex.Message);
            }

            // Selects Category elements under the root Datapresentation and its Categories child.
            // A document with no match yields an empty node list, so nothing is added.
            var xmlList = document.SelectNodes("Datapresentation/Categories/Category");
            if (xmlList != null)
                foreach (XmlNode xmlNode in xmlList)
                {
                    // Default behaviour: add all component category swith the assembly.
                    bool skip = false;

                    // For the non-targeted ms data processing category, check if license is granted.
                    XmlAttribute xmlAttribute = xmlNode.Attributes["categoryid"];
                    // An element without a categoryid attribute is never license-checked and is
                    // always loaded.
                    if (xmlAttribute != null)
                        if (xmlAttribute.Value == "NonTargetedMSProcessing")
                            if (!NonTargetedMSProcessingLicenseGranted())
                                skip = true;

                    if (!skip)
                    {
                        // CategoryItem catches exceptions in its own constructor and falls back to
                        // a placeholder, so one broken entry does not end the loop.
                        CategoryItem item = new CategoryItem(xmlNode, path);
                        CategoryList.Add(item);
                        // add category to base class
                        Add(item.CategoryObject);
                        item.CategoryObject.Environment = environment;
                    }
                } // for

            // Orders only the private records by their index attribute; for example, indexes 3, 1,
            // 2 become 1, 2, 3. The base list keeps document order. List.Sort is not stable, so
            // records with equal indexes may end up in any order.
            CategoryList.Sort(CategoryItemComparer.Instance);
        }

        public void LoadConfigFile(IDataPresentationEnvironment environment)
        {
            // Uses the default configuration file name, resolved by the overload above.
            LoadConfigFile(environment, CategoryConfigFileName);
        }

        /// <summary>
        /// Returns true only when the license service exists, a license comes back, and its granted
        /// count for NonTargetedMsDataProcessing is above zero. Any exception on the way yields
        /// false.
        /// </summary>
        private static bool NonTargetedMSProcessingLicenseGranted()
        {
            try
            {
                ILicenseClient licenceClient = Common.ServiceLocator.GetService<ILicenseClient>();
                if (null != licenceClient)
                {
                    // Requests the license with the logged-on user's license identification and
                    // the set of licenses requested at logon.
                    ILicenseInfo license = licenceClient.GetLicense(LogonData.LicenseUserIdentification, new FeatureSet(LogonData.RequestedLicenses));
                    if ((null != license) && (license.GrantedLicense["NonTargetedMsDataProcessing"] > 0))
                        return true;
                }
            }
            catch (System.Exception)
            {
                // Keep default and don't granting license upon errors.
                return false;
            }
            return false;
        }
        #endregion

        #region private classes

        private class CategoryItem
        {
            // Attributes
            public IDataPresentationCategory CategoryObject;
            public XmlNode XmlConfigNode;
            public string DisplayName;
            public string FullQualifiedClassName;
            public string FullAssemblyFileName;
            public string CategoryId;
            public int Index;
            public string SimpleViewName;

            /// <summary>
            /// Requires the index, assembly, class and name attributes. A missing one makes the
            /// .Value access throw, and a non-integer index makes int.Parse throw; both cases end
            /// in the catch below. The view and categoryid attributes are optional.
            /// </summary>
            public CategoryItem(XmlNode node, string path)
            {
                try
                {
                    XmlConfigNode = node;

                    XmlAttribute xmlAttribute = node.Attributes["index"];
                    // For example, index="2". This value is the only sort key used by
                    // CategoryItemComparer.
                    Index = int.Parse(xmlAttribute.Value);

                    xmlAttribute = node.Attributes["assembly"];
                    // The assembly attribute is taken relative to the directory where the
                    // configuration file was found.
                    FullAssemblyFileName = Path.Combine(path, xmlAttribute.Value);

                    xmlAttribute = node.Attributes["class"];
                    FullQualifiedClassName = xmlAttribute.Value;

                    xmlAttribute = node.Attributes["name"];
                    DisplayName = xmlAttribute.Value;

                    // load the "simple" view. If not defined "Properties" will be loaded.
                    xmlAttribute = node.Attributes["view"];
                    if (null != xmlAttribute)
                        SimpleViewName = xmlAttribute.Value;


                    // Read only after the required attributes, so if one of those fails, the
                    // placeholder made in the catch gets a null id.
                    xmlAttribute = node.Attributes["categoryid"];
                    if (null != xmlAttribute)
                        CategoryId = xmlAttribute.Value;

                    // Loads the assembly from the file and creates the named class through its
                    // parameterless constructor.
                    ObjectHandle objectHandle = Activator.CreateInstanceFrom(FullAssemblyFileName, FullQualifiedClassName);
                    // The as cast yields null for an object that is not a category, which is
                    // handled in the else branch.
                    CategoryObject = objectHandle.Unwrap() as IDataPresentationCategory;
                    // configure the V1 object
                    DataPresentationCategory dataPresentationCategory = CategoryObject as DataPresentationCategory;
                    if (null != dataPresentationCategory)
                    {
                        // XML values fill only what the object leaves empty for Name and
                        // ObjectTypeID. A given view attribute, however, always overrides
                        // SimpleViewName.
                        if (string.IsNullOrEmpty(dataPresentationCategory.Name))
                            dataPresentationCategory.Name = DisplayName;

                        if (!string.IsNullOrEmpty(SimpleViewName))
                            dataPresentationCategory.SimpleViewName = SimpleViewName;

                        if (!string.IsNullOrEmpty(CategoryId) && string.IsNullOrEmpty(dataPresentationCategory.ObjectTypeID))
                            dataPresentationCategory.ObjectTypeID = CategoryId;
                    }
                    else
                    {
                        // Covers a created object of the wrong type; it is replaced by a
                        // placeholder with a fixed message.
                        if (null == CategoryObject)
                            CategoryObject = new DataPresentationCategory(CategoryId, "Error Loading Category Object");
                    }
                }
                catch (Exception ex)
                {
                    // The exception's message becomes the placeholder's text and is also logged.
                    CategoryObject = new DataPresentationCategory(CategoryId, ex.Message);
                    s_Log.Error(ex.Message);
                }
            }
        }

        private class CategoryItemComparer : IComparer<CategoryItem>
        {
            private static CategoryItemComparer s_Instance;

            /// <summary>
            /// Created on first access and reused afterwards.
            /// </summary>
            public static CategoryItemComparer Instance
            {
                get
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new CategoryItemComparer();
                    }
                    return s_Instance;
                }
            }

            #region IComparer<CategoryItem> Members

            /// <summary>
            /// Ascending by Index; for example, Index 2 against 5 gives -1, and 5 against 2 gives
            /// 1.
            /// </summary>
            public int Compare(CategoryItem x, CategoryItem y)
            {
                if (x.Index < y.Index)
                    return -1;
                if (x.Index > y.Index)
                    return 1;
                return 0;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Starts empty so that the first LoadConfigFile call can clear it.
        /// </summary>
        private List<CategoryItem> m_CategoryList = new List<CategoryItem>();
    }
}
