using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// ObjectTypeIDClassFactory serves to instantiate objects of the predefined type based on individual type identifiers.
    /// 
    /// Required Elements
    /// * Construct the generic ObjectTypeIDClassFactory against T - see generic parameter T
    /// * Register all specific objects using the function RegisterObject() - each with a specific ObjectTypeID
    /// * Externally retrieve the display name using the function DisplayName() based on the ObjectTypeID
    /// * Externally instantiate a specific object of base type T using the function CreateObject() based
    /// * the ObjectTypeID
    /// </summary>
    /// <typeparam name="T">Type of the base type for the created objects. 
    /// That means T may be an interface, an abstract class or an ordinary class.
    /// It has to be a class type because an interface cannot be derived.
    /// 
    /// T needs to be derived from IObjectWithTyoeId. Note that CreateObject() will pass the object type id to
    /// the concrete type CreateInfo.ClassName as a second parameter. Use it or ignore it as your 
    /// design requires.
    /// </typeparam>
    public class ObjectWithTypeIDClassFactory<T> where T : class, IObjectWithTypeId
    {
        /// <summary>
        /// Null until the first registration or first read of RegisteredObjects; lookups treat null
        /// as empty. Ids are matched in registration order by case-sensitive string equality, and
        /// the first match wins.
        /// </summary>
        private List<CreateInfo> m_RegisteredObjects;

        #region Public functions
        //This property is only publiclz so that MethodMaker can access the configuration
        public IEnumerable<CreateInfo> RegisteredObjects
        {
            get
            {
                if (m_RegisteredObjects == null)
                    m_RegisteredObjects = new List<CreateInfo>();
                return m_RegisteredObjects;
            }
        }

        public bool IsObjectRegistered(string id)
        {
            if (m_RegisteredObjects == null)
                return false;

            foreach (CreateInfo info in m_RegisteredObjects)
            {
                if (info.Id == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Register the object.
        /// </summary>
        /// <param name="info">Struct that contains information about the factory object.</param>
        /// <exception cref="ArgumentException">OBJECT_ID_DUPLICATE: An Object with the same  ObjectTypeId 
        /// was already registered.</exception>
        public void RegisterObject(CreateInfo info)
        {
            // A duplicate id throws ArgumentException, and the list is left unchanged.
            if (IsObjectRegistered(info.Id))
            {
                //throw an exception if the same object id has been registered twice
                throw new ArgumentException(
                    string.Format(
                        Resources.ERR_OBJECT_ID_DUPLICATE,
                        info.Id));
            }

            if (m_RegisteredObjects == null)
                m_RegisteredObjects = new List<CreateInfo>();

            // Register the object type with its ID
            m_RegisteredObjects.Add(info);
        }

        /// <summary>
        /// Registers the object.
        /// </summary>
        /// <param name="id">Object type ID to be registered. Made up by the developer, but should be unique like a GUID</param>
        /// <param name="assembly">Assembly which contains the object to be registered. just the file name is sufficient. Should be in the same location as the assembly
        /// that contains the factory object because the factory object will load the assembly if it was not registered yet.
        /// s well.</param>
        /// <param name="className">Full qualified class name including namespace.</param>
        /// <param name="displayName">Descrotion that probably will be seen on the UI.</param>
        public void RegisterObject(string id, string assembly, string className, string displayName)
        {
            RegisterObject(new CreateInfo(id, assembly, className, displayName));
        }

        public void RegisterObject(string id, string assembly, string className, string displayName, object tag)
        {
            RegisterObject(new CreateInfo(id, assembly, className, displayName, tag));
        }

        public void RegisterObject(string id, Type type, string displayName)
        {
            // Stores the full path of the already loaded assembly, so CreateObject treats it as
            // absolute.
            RegisterObject(new CreateInfo(id, type.Assembly.Location, type.FullName, displayName));
        }

        public void RegisterObject(string id, Type type, string displayName, object tag)
        {
            RegisterObject(new CreateInfo(id, type.Assembly.Location, type.FullName, displayName, tag));
        }

        /// <summary>
        /// Creates the requested object.
        /// </summary>
        /// <param name="id">Id of the object to create.</param>
        /// <param name="initInfo"></param>
        /// <returns>The reference to the newly create object instance.</returns>
        /// <exception cref="UnknownObjectTypeIdException">An object with the given id was not found. </exception>
        public T CreateObject(string id, object initInfo)
        {
            // With nothing registered at all this returns null. Once anything is registered, an
            // unknown id throws UnknownObjectTypeIdException.
            if (m_RegisteredObjects == null)
                return null;

            // Try and find the information for the object type, using the ID
            T newObject = null;
            foreach (CreateInfo info in m_RegisteredObjects)
            {
                if (info.Id == id)
                {
                    // Information about the object type has been found
                    string assemblyLocation = info.Assembly;
                    // A path counts as absolute if it contains a drive colon or a double
                    // backslash. Anything else is joined to this assembly's folder: "Plots.dll"
                    // with this assembly in C:\App becomes C:\App\Plots.dll.
                    bool isRelativePath = assemblyLocation.IndexOf(':') < 0 && assemblyLocation.IndexOf("\\\\") < 0; ////NOTE"\\\\"is two backslashes( 4 chars that become only two)
                    if (isRelativePath)
                    {
                        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        assemblyLocation = Path.Combine(path, assemblyLocation);
                    }

                    ObjectHandle objectHandle;
                    try
                    {
                        objectHandle = Activator.CreateInstanceFrom(assemblyLocation, info.ClassName);
                    }
                    catch (FileNotFoundException) // try the original path as assemblies compiled with v1.1.4322 may exist in the GAC
                    {
                        //if we still have a full path, we have already tried everything we can do. - so cancel
                        if (!isRelativePath) throw;

                        // The retry uses the registered string unchanged, which the loader
                        // resolves against the process's current directory. Exceptions other than
                        // FileNotFoundException, such as a missing class, go straight to the
                        // caller.
                        assemblyLocation = info.Assembly;
                        objectHandle = Activator.CreateInstanceFrom(assemblyLocation, info.ClassName);
                    }
                    object obj = objectHandle.Unwrap();
                    newObject = obj as T;
                    if (null == newObject)
                    {
                        string errmsg = string.Format(Resources.ERR_OBJECT_TYPE_MISMATCH, id, typeof(T).Name, obj.GetType().Name);
                        throw new Exception(errmsg);
                    }
                    break;
                }
            } // foreach

            if (newObject == null)
                throw new UnknownObjectTypeIdException(id);

            // The created object must report the id it was created for. A class registered under
            // an id other than its own ObjectTypeID always fails here.
            if (newObject.ObjectTypeID != id)
            {
                string errmsg = string.Format(Resources.ERR_OBJECT_ID_MISMATCH, id, newObject.ObjectTypeID);
                throw new Exception(errmsg);
            }

            // Runs only after both type and id checks pass.
            InitializeObject(newObject, initInfo);

            return newObject;
        }

        /// <summary>
        /// Returns the display name belonging to the ID in the specific registration list.
        /// </summary>
        /// <param name="id">Object Type ID e.g. "Chromatogram"</param>
        /// <returns>Returns the Display name to be presented e.g. in a ListBox. This will often be a localized version of the type ID.
        /// </returns>
        public string DisplayName(string id)
        {
            // A null or empty id gives an empty string, and an unregistered id returns the id
            // itself. So callers always get something to display.
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            CreateInfo info = GetObjectInfo(id);
            if (null == info)
                return id;

            return info.DisplayName;
        }
        #endregion

        #region Private functions

        protected CreateInfo GetObjectInfo(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            if (m_RegisteredObjects == null)
                return null;

            foreach (CreateInfo info in m_RegisteredObjects)
            {
                if (info.Id == id)
                {
                    return info;
                }// if
            }//foreach

            return null;
        }

        protected virtual void InitializeObject(T newObject, object initInfo)
        { }
        #endregion // Private functions

        /// <summary>
        /// Returns a new copy in registration order, so later registrations do not change it.
        /// </summary>
        public IEnumerable<string> AllObjectTypeIds
        {
            get
            {
                List<string> result = new List<string>();
                if (null != m_RegisteredObjects)
                    foreach (CreateInfo createInfo in m_RegisteredObjects)
                    {
                        result.Add(createInfo.Id);
                    }
                return result;
            }
        }

        #region Nested type: CreateInfo
        /// <summary>
        /// Setters are protected, so only derived types can change a registration after
        /// construction.
        /// </summary>
        public class CreateInfo
        {
            public CreateInfo(string id, string assembly, string className, string displayName)
            {
                Id = id;
                Assembly = assembly;
                ClassName = className;
                DisplayName = displayName;
            }

            public CreateInfo(string id, string assembly, string className, string displayName, object tag)
            {
                Id = id;
                Assembly = assembly;
                ClassName = className;
                DisplayName = displayName;
                Tag = tag;
            }

            /// <summary>
            /// Id of the object type
            /// </summary>
            #region Id
            private string m_Id;
            public string Id
            {
                get
                {
                    return m_Id;
                }
                protected set
                {
                    m_Id = value;
                }
            }
            #endregion

            /// <summary>
            /// Assembly name e.g. "Mivotor.UserInterface.VisualComponents.DataPresentation.Frame.dll", should be located in the 
            /// same folder like management component
            /// </summary>
            #region Assembly
            private string m_Assembly;
            public string Assembly
            {
                get
                {
                    return m_Assembly;
                }
                protected set
                {
                    m_Assembly = value;
                }
            }
            #endregion

            /// <summary>
            /// Fully qualified classname e.g. "Mivotor.UserInterface.VisualComponents.DataPresentation.Frame.CM3DPlotObject"
            /// </summary>
            #region ClassName
            private string m_ClassName;
            public string ClassName
            {
                get
                {
                    return m_ClassName;
                }
                protected set
                {
                    m_ClassName = value;
                }
            }
            #endregion

            /// <summary>
            /// Display name e.g. is shown in the presentation file tree or the lising of avaialbe plot types
            /// </summary>
            #region DisplayName
            private string m_DisplayName;
            public string DisplayName
            {
                get
                {
                    return m_DisplayName;
                }
                protected set
                {
                    m_DisplayName = value;
                }
            }
            #endregion

            /// <summary>
            /// Optional user defined data
            /// </summary>
            #region Tag
            private object m_Tag;
            public object Tag
            {
                get { return m_Tag; }
                protected set { m_Tag = value; }
            }
            #endregion
        }
        #endregion
    }
}
