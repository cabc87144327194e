using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Process-wide registry of plot modules. Every public member goes through Factory, which on
    /// first use registers the built-in error object and then each module from the config file.
    /// </summary>
    public class DataPresentationObjectFactory : ObjectWithTypeIDClassFactory<IDataPresentationObject>
    {
        #region Constants

        private const string ConfigFileName = "Mivotor.Datapresentation.Modules";

        #endregion

        #region Lifecycle / constructor

        private DataPresentationObjectFactory() { }

        private static DataPresentationObjectFactory s_This;
        /// <summary>
        /// All methods are static so this class can be seen as a library. To have some characteristics
        /// of an object population purpose, this method does the population on the first call to a method.
        /// Get this from all methods.
        /// </summary>
        private static ObjectWithTypeIDClassFactory<IDataPresentationObject> Factory
        {
            get
            {
                if (s_This == null)
                {
                    // s_This is assigned before registering because RegisterObject reads Factory
                    // again; assigning later would recurse without end. If loading then throws,
                    // s_This stays set, so later calls get a factory without the file modules and
                    // the file is not read again.
                    s_This = new DataPresentationObjectFactory();
                    // Registered first, so a module entry with id "error" throws a duplicate
                    // ArgumentException while loading. The id must equal ErrorObject.TypeID to
                    // pass CreateObject's id check.
                    RegisterObject("error", typeof(ErrorObject), Resources.NAME_OF_ERROR_OBJECT);
                    LoadConfigFile();
                }
                return s_This;
            }
        }
        #endregion // Lifecycle / constructor

        #region Protected functions

        protected override void InitializeObject(IDataPresentationObject newObject, object initInfo)
        {
            base.InitializeObject(newObject, initInfo);
            // The object is initialized only when initInfo is an environment, so a null
            // environment returns an uninitialized object.
            IDataPresentationEnvironment pe = initInfo as IDataPresentationEnvironment;
            if (null != pe)
                newObject.Initialize(pe);
        }
        #endregion // Protected functions

        #region API functions

        public static bool IsObjectRegistered(string id)
        {
            return Factory.IsObjectRegistered(id);
        }

        private static void RegisterObject(string id, string assembly, string className, string displayName)
        {
            Factory.RegisterObject(id, assembly, className, displayName);
        }

        internal static void RegisterObject(string id, Type type, string displayName)
        {
            Factory.RegisterObject(id, type, displayName);
        }

        /// <summary>
        /// Creates the requested object.
        /// </summary>
        /// <param name="id">ID of the object needed e.g. "Chromatogram".</param>
        /// <param name="environment"></param>
        /// <returns>Instance of the requested object type.</returns>
        /// <exception cref="UnknownObjectTypeIdException">If the object cannot be created, this 
        /// exception is thrown.</exception>
        public static IDataPresentationObject CreateObject(IDataPresentationEnvironment environment, string id)
        {
            return Factory.CreateObject(id, environment);
        }

        /// <summary>
        /// Returns the display name belonging to the ID in the specific registration list.
        /// </summary>
        /// <param name="id">Object Type ID e.g. "Chromatogram"</param>
        /// <returns>Returns the Display name to be presented e.g. in a ListBox.</returns>
        public static string DisplayName(string id)
        {
            return Factory.DisplayName(id);
        }

        public static IEnumerable<string> AllObjectTypeIds
        {
            get { return Factory.AllObjectTypeIds; }
        }
        #endregion

        #region private functions - config
        private static void LoadConfigFile()
        {
            XmlDocument document = new XmlDocument();
            // first try the current application directory 
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                document.Load(Path.Combine(path, ConfigFileName));
            }
            catch (FileNotFoundException)
            {
                // if file is not found try the current directory of our DLL
                path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                document.Load(Path.Combine(path, ConfigFileName));
            }
            
            XmlNodeList xmlList = document.SelectNodes("Datapresentation/Modules/Module");
            if (xmlList != null)
                foreach (XmlNode xmlNode in xmlList)
                {
                    // Every Module needs id, assembly, class and name, or a NullReferenceException
                    // is thrown. A duplicate id throws ArgumentException. Modules before the
                    // failing node stay registered.
                    RegisterObject(xmlNode.Attributes["id"].Value, xmlNode.Attributes["assembly"].Value, xmlNode.Attributes["class"].Value,
                                   xmlNode.Attributes["name"].Value);
                }
        }
        #endregion // private functions
    }
}
