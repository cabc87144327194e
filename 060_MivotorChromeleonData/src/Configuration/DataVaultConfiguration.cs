/*
 * Describes one configured data vault, with its id, name and connection parameters, for
 * serialization to remote use. Besides the attribute-marked members, it implements ICmSerializable
 * to read and write SynchronizedWithCm70 by hand, and it exposes an extension data slot through
 * ICmExtensibleDataObject. GetKnownTypes lets the serializer recognize
 * Chromeleon7DataVaultConnectionParameters behind the base-typed ConnectionParameters member.
 */
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Exceptions;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    ///  Serializable class to hold Data Configurations for remote use.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class DataVaultConfiguration : ICmSerializable, ICmExtensibleDataObject
    {
        /// <summary>
        /// Rejects a null or empty name and null parameters. The id is not checked, so Guid.Empty
        /// is accepted.
        /// </summary>
        public DataVaultConfiguration(Guid id, string name, DataVaultConnectionParameters connectionParameters)
        {
            if (string.IsNullOrEmpty(name))
                throw new StringArgumentNullOrEmptyException("name");
            if (connectionParameters == null)
                throw new ArgumentNullException("connectionParameters");

            m_Id = id;
            m_Name = name;
            m_ConnectionParameters = connectionParameters;
        }

        /// <summary>
        /// Used by the serializer and subclasses. Fields stay unset here, so Name and
        /// ConnectionParameters can be null until members are read.
        /// </summary>
        protected DataVaultConfiguration()
        {
        }

        [CmDataMember]
        public Guid Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        [CmDataMember]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_Name = value;
            }
        }

        [CmDataMember]
        public DataVaultConnectionParameters ConnectionParameters
        {
            get { return m_ConnectionParameters; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_ConnectionParameters = value;
            }
        }

        public bool SynchronizedWithCm70
        {
            get { return m_SynchronizedWithCm70; }
            set { m_SynchronizedWithCm70 = value; }
        }

        public bool CompatibleWithCm70
        {
            get
            {
                // Only Chromeleon 7 parameters can make this false; other parameter types, and a
                // null value, report true. For example, Encrypted false with SchemaName "" gives
                // true, while SchemaName "X" gives false.
                Chromeleon7DataVaultConnectionParameters cm7params = ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                if (cm7params != null)
                {
                    if (cm7params.Encrypted || cm7params.SchemaName.Length != 0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Produces "{Name, UserLevel, adapter}" with invariant culture; the doubled braces become
        /// literal braces. Throws if ConnectionParameters is null.
        /// </summary>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}",
                Name, ConnectionParameters.UserLevel, ConnectionParameters.ConnectionAdapter);
        }

        // --- Data Members --- //

        private Guid m_Id;
        private string m_Name;
        private DataVaultConnectionParameters m_ConnectionParameters;

        // --- Private Data --- //

        private bool m_SynchronizedWithCm70;

        #region Serialization

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        protected static IEnumerable<Type> GetKnownTypes()
        {
            // Written as an iterator, so each call yields a fresh one-type sequence.
            yield return typeof(Chromeleon7DataVaultConnectionParameters);
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            bool synchronized;
            source.ReadBoolean("SynchronizedWithCm70", out synchronized, false);
            SynchronizedWithCm70 = synchronized;
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            // Writes the entry only when it is true, so a false value leaves it out. ReadFrom
            // passes false as the third argument when reading that entry.
            if (SynchronizedWithCm70)
                target.WriteBoolean("SynchronizedWithCm70", SynchronizedWithCm70);
        }

        #endregion
    }
}
