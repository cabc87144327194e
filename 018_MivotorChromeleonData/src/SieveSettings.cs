/*
 * Holds an injection's sieve settings and raises PropertyChanged both for its own changes and for
 * changes inside the parameters it holds. It also writes itself into hashes and into formatted
 * serialization. The parameters setter keeps a subscription only to the current parameters, so
 * their changes surface as nested change notifications of these settings. IsDefault, WriteTo and
 * AddToHash all work from the same three fields: serialization leaves out whatever is default,
 * while the hash always includes everything.
 */
using System;
using System.ComponentModel;
using Brimerel.Chromeleon.SieveData;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The sieve settings of an injection: whether it uses the sieve parameters of its processing
    /// method or its own, its own parameters, and the key of the parameters its stored sieve
    /// results were made with.
    /// </summary>
    [CmDataContract]
    public class SieveSettings : INotifyPropertyChanged, IHashable, ICmFormattedSerializable
    {
        /// <summary>
        /// These names serve both as serialized member names and as the property names in change
        /// notifications, so renaming one also changes the stored format.
        /// </summary>
        public const string PropertyUseGlobalSieveParameters = "UseGlobalSieveParameters";
        public const string PropertySieveParameters = "SieveParameters";
        public const string PropertyResultParameterKey = "ResultParameterKey";

        /// <summary>
        /// New settings start out using the processing method's parameters, a state that IsDefault
        /// counts as default.
        /// </summary>
        [CmDataMember(MemberName = PropertyUseGlobalSieveParameters)]
        private bool m_UseGlobalSieveParameters = true;

        [CmDataMember(MemberName = PropertySieveParameters)]
        private SieveParameters m_SieveParameters;

        [CmDataMember(MemberName = PropertyResultParameterKey)]
        private string m_ResultParameterKey;

        public SieveSettings()
        {
        }

        /// <summary>
        /// Deep copy: the parameters are copied too.
        /// </summary>
        public SieveSettings(SieveSettings other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            m_UseGlobalSieveParameters = other.m_UseGlobalSieveParameters;
            m_ResultParameterKey = other.m_ResultParameterKey;
            if (other.m_SieveParameters != null)
            {
                // Assigned through the property so that the copy subscribes to its own parameters.
                // PropertyChanged handlers attached to other are not carried over.
                SieveParameters = new SieveParameters(other.m_SieveParameters);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool UseGlobalSieveParameters
        {
            get { return m_UseGlobalSieveParameters; }
            set
            {
                if (m_UseGlobalSieveParameters != value)
                {
                    m_UseGlobalSieveParameters = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(PropertyUseGlobalSieveParameters));
                }
            }
        }

        /// <summary>
        /// The injection's own parameters; changes inside them are reported as changes of these
        /// settings.
        /// </summary>
        public SieveParameters SieveParameters
        {
            get { return m_SieveParameters; }
            set
            {
                // The comparison is by reference, so assigning an equal but distinct parameters
                // object still swaps the subscription and raises the change.
                if (!ReferenceEquals(m_SieveParameters, value))
                {
                    if (m_SieveParameters != null)
                    {
                        // Unsubscribing from the old parameters stops their later changes from
                        // being reported as changes of these settings.
                        m_SieveParameters.PropertyChanged -= OnSieveParametersChanged;
                    }
                    m_SieveParameters = value;
                    if (m_SieveParameters != null)
                    {
                        m_SieveParameters.PropertyChanged += OnSieveParametersChanged;
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs(PropertySieveParameters));
                }
            }
        }

        public string ResultParameterKey
        {
            get { return m_ResultParameterKey; }
            set
            {
                // Strings compare by value, so setting the same key text raises nothing. Null and
                // empty count as different here, although IsDefault and WriteTo treat both as no
                // key.
                if (m_ResultParameterKey != value)
                {
                    m_ResultParameterKey = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(PropertyResultParameterKey));
                }
            }
        }

        /// <summary>
        /// True while the settings hold nothing but the defaults (the method's parameters, no
        /// results).
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // Null parameters count as default, as do parameters that report IsDefault
                // themselves.
                return m_UseGlobalSieveParameters &&
                    (m_SieveParameters == null || m_SieveParameters.IsDefault) &&
                    string.IsNullOrEmpty(m_ResultParameterKey);
            }
        }

        public void AddToHash(IHashWriter writer)
        {
            // Unlike WriteTo, this always writes all three values, so the hash covers them even
            // where serialization leaves them out.
            writer.WriteBool(m_UseGlobalSieveParameters);
            writer.WriteObject(m_SieveParameters);
            writer.WriteString(m_ResultParameterKey);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(PropertyUseGlobalSieveParameters, m_UseGlobalSieveParameters);
            // Default parameters and an empty key are omitted, so default settings serialize to
            // the yes/no flag alone.
            if (m_SieveParameters != null && !m_SieveParameters.IsDefault)
            {
                target.WriteObject(PropertySieveParameters, m_SieveParameters);
            }
            if (!string.IsNullOrEmpty(m_ResultParameterKey))
            {
                target.WritePropertyNotLocalizable(PropertyResultParameterKey, m_ResultParameterKey);
            }
        }

        private void OnSieveParametersChanged(object sender, PropertyChangedEventArgs e)
        {
            // The nested args carry the parameters object and the original args, so listeners can
            // tell which inner property changed.
            OnPropertyChanged(new NestedPropertyChangedEventArgs(PropertySieveParameters, sender, e));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
