using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Known types come from GetKnownTypes, which currently returns an empty list.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class TaskInstanceObjectHandle : ICmExtensibleDataObject, ICloneable
    {
        private Dictionary<string, string> m_ActionReferences;

        /// <summary>
        /// The status is required on read and is stored by name through the adapter.
        /// </summary>
        [CmDataMember(MemberName = "Status", IsRequired = true)]
        private readonly InstanceObjectHandleStatus m_EnumSerializationAdapterObjectHandleStatus;

        public TaskInstanceObjectHandle(TaskObjectHandle taskObjectHandle)
        {
            // Must be created before anything else touches ObjectHandleStatus.
            m_EnumSerializationAdapterObjectHandleStatus = new InstanceObjectHandleStatus();

            ObjectHandle = taskObjectHandle;
            // Goes through the setter, which copies the dictionary. The empty dictionary is
            // therefore never shared with the caller.
            ActionReferences = new Dictionary<string, string>();
        }

        public TaskInstanceObjectHandle()
            : this(null)
        {
        }

        /// <summary>
        /// Gets or sets the task object handle.
        /// </summary>
        /// <remarks>
        /// The task object handle must have set known data contract types.
        /// By default all kind of task object handles will be assigned with this object handle,
        /// if a new task object handle class will be introduced, the corresponding task object handle
        /// class type must be added to the known types in this method <see cref="TaskInstanceObjectHandle"/>.
        /// </remarks>
        [CmDataMember]
        public TaskObjectHandle ObjectHandle { get; set; }

        /// <summary>
        /// Gets or sets the action references.
        /// </summary>
        [CmDataMember]
        public Dictionary<string, string> ActionReferences
        {
            get
            {
                return m_ActionReferences;
            }
            set
            {
                // The setter stores a copy, so later changes to the caller's dictionary do not
                // affect this handle. Assigning null stores null.
                m_ActionReferences = CloneDictionary(value);
            }
        }


        /// <summary>
        /// Gets or sets the status of the object handle.
        /// </summary>
        /// <value>
        /// The object handle status.
        /// </value>
        public ObjectHandleStatus ObjectHandleStatus
        {
            get
            {
                return m_EnumSerializationAdapterObjectHandleStatus.Value;
            }
            set
            {
                m_EnumSerializationAdapterObjectHandleStatus.Value = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an <see cref="T:CmExtensionDataObject"/> that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <remarks>
        /// Implementations of this interface should implement this property to store extra data not recognized as belonging to the data contract during deserialization and to send the extra data during serialization.
        /// </remarks>
        public CmExtensionDataObject ExtensionData { get; set; }

        public ItemActionStates GetItemActionStates()
        {
            // The returned states are built from the live dictionary and handle, not from copies.
            return new ItemActionStates(ActionReferences, ObjectHandle);
        }

        #region ICloneable Members

        public object Clone()
        {
            // Throws if ObjectHandle is null. The status is not copied, so the clone starts as
            // Open.
            var newHandle = new TaskInstanceObjectHandle
                                {
                                    ObjectHandle = (TaskObjectHandle)ObjectHandle.Clone(),
                                    ActionReferences = CloneDictionary(ActionReferences)
                                };
            return newHandle;
        }

        #endregion

        /// <summary>
        /// Creates a clone from a given dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of key.</typeparam>
        /// <typeparam name="TValue">The type of value.</typeparam>
        /// <param name="dict">The dictionary instance to clone.</param>
        /// <returns>The cloned instance of the given dictionary.</returns>
        /// <remarks>
        /// If the given key and value types are value types, a shallow copy of the dictionary will be performed.
        /// Otherwise the dictionary will be cloned utilizing data contract serialization to ensure that a deep copy of the given dictionary is created.
        /// </remarks>
        static Dictionary<TKey, TValue> CloneDictionary<TKey, TValue>(Dictionary<TKey, TValue> dict)
        {
            Dictionary<TKey, TValue> newDict = null;
            if (dict != null)
            {
                // if the dictionary contains value types only, we preform a shallow copy of the dictionary
                if ((typeof(TKey).IsValueType || typeof(TKey) == typeof(string)) && typeof(TValue).IsValueType || typeof(TValue) == typeof(string))
                {
                    newDict = new Dictionary<TKey, TValue>();
                    foreach (var kvp in dict)
                    {
                        newDict[kvp.Key] = kvp.Value;
                    }
                }
                // otherwise we clone the dictionary with the help of data contract serialization to get a deep copy of the dictionary
                else
                {
                    // Other types take a serialization round trip, which needs the key and value
                    // types to be serializable by DataContractSerializer.
                    var serializer = new DataContractSerializer(typeof(Dictionary<TKey, TValue>));
                    using (var stream = new MemoryStream())
                    {
                        serializer.WriteObject(stream, dict);
                        // The stream is rewound so that ReadObject starts from the first byte
                        // written.
                        stream.Position = 0;
                        newDict = (Dictionary<TKey, TValue>)serializer.ReadObject(stream);
                    }
                }
            }
            // Returns null for null input.
            return newDict;
        }

        static IEnumerable<Type> GetKnownTypes()
        {
            var objectTypes = new List<Type>();

            return objectTypes;
        }
    }
}
