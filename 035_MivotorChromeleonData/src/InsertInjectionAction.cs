/*
 * Describes a recalculation action that inserts data from a source injection, given as a URI
 * string, a set number of times. SourceInjectionShortName resolves that URI through ItemCache into
 * a readable name for display and falls back to the raw string. The NumberOfReInjections setter
 * rejects changes to values below 1, but ReadFrom writes the stored count straight into the
 * backing field. The structured WriteTo and ReadFrom share field names and order, while the
 * formatted writer uses resource labels.
 */
using Mivotor.Common.Serialization;
using System.Collections.Specialized;
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An <seealso cref="IRCAction">Invariant Recalculation Action</seealso>
    /// for replacing data with an injection when recalculating
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class InsertInjectionAction : IRCAction
    {
        private StringValue m_SourceInjection;

        public StringValue SourceInjection
        {
            get
            {
                return this.m_SourceInjection;
            }
            set
            {
                // Compares the wrapped text, so an equal Value keeps the old instance; a null on
                // either side always assigns and notifies.
                if (this.m_SourceInjection == null || value == null || this.m_SourceInjection.Value != value.Value)
                {
                    this.m_SourceInjection = value;
                    this.OnPropertyChanged("SourceInjection");
                }
            }
        }

        /// <summary>
        /// Returns the SourceInjection with a short human-readable name, so that it can be displayed without forcing to cut off the string.
        /// </summary>
        public string SourceInjectionShortName
        {
            get
            {
                try
                {
                    // A null SourceInjection is shown as an empty name. Only a malformed URI falls
                    // back to the raw value.
                    if (this.SourceInjection == null)
                    {
                        return string.Empty;
                    }
                    // A StringValue with a null Value skips the lookup and falls through to the
                    // raw return below.
                    if (this.SourceInjection.Value != null)
                    {
                        // The StringValue converts to the string given to Uri; a relative or badly
                        // formed string throws UriFormatException, which is caught below.
                        Uri injUri = new Uri(this.SourceInjection);
                        if (ItemCache.Exists(injUri))
                        {
                            IInjection targetItem = (ItemCache.GetItem(injUri) as IInjection);
                            if (targetItem != null)
                            {
                                if (!string.IsNullOrEmpty(targetItem.Name))
                                {
                                    return targetItem.Name;
                                }
                                else
                                {
                                    // An unnamed injection is shown by its 1-based position in its
                                    // sequence: the third injection, at index 2, gives 3 in the
                                    // InjectionNumber text.
                                    return string.Format(
                                        CultureInfo.CurrentCulture,
                                        ProcessingMethodResources.InjectionNumber,
                                        (targetItem.Sequence.Injections.IndexOf(targetItem) + 1).ToString());
                                }
                            }
                        }
                    }
                    // Reached when the URI is not cached or the cached item is not an IInjection;
                    // the StringValue converts to its own string.
                    return this.SourceInjection;
                }
                catch (UriFormatException)
                {
                    return this.SourceInjection;
                }
            }
        }

        private int m_NumberOfReInjections;

        public int NumberOfReInjections
        {
            get
            {
                return this.m_NumberOfReInjections;
            }
            set
            {
                // The check runs only when the value changes. A value below 1 throws and leaves
                // both the field and the listeners untouched.
                if (this.m_NumberOfReInjections != value)
                {
                    if (value < 1)
                    {
                        throw new ArgumentOutOfRangeException(
                            String.Format("{0}", "NumberOfReinjections"),
                            ProcessingMethodResources.IRCActionError_AtLeast1Reinjection);
                    }

                    this.m_NumberOfReInjections = value;
                    this.OnPropertyChanged("NumberOfReInjections");
                }
            }
        }

        public InsertInjectionAction()
        {
            this.SourceInjection = new StringValue();
            // The field starts at 0, so setting 1 passes the check and raises the event.
            this.NumberOfReInjections = 1;
        }

        public InsertInjectionAction(StringValue sourceInjection, int numberOfReInjections)
        {
            this.SourceInjection = sourceInjection;
            this.NumberOfReInjections = numberOfReInjections;
        }

        private static List<Type> m_KnownTypeList;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(StringValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// <see cref="IRCAction.Name"/>
        /// </summary>
        public override StringValue Name
        {
            get
            {
                return new StringValue(
                    new TypeString(
                        255, ProcessingMethodResources.IRCActionName_InsertInjection,
                        false, true, false));
            }
        }

        /// <summary>
        /// <see cref="IRCAction.ActionType"/>
        /// </summary>
        public override IRCActionType ActionType
        {
            get
            {
                return IRCActionType.InsertInjection;
            }
        }

        /// <summary>
        /// <see cref="IRCAction.DisplayProperties"/>
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            get
            {
                OrderedDictionary dict = new OrderedDictionary()
                {
                    {ProcessingMethodResources.IRC_SourceInjection, new IRCDisplayProperties(this.SourceInjectionShortName, this.SourceInjection)},
                    {ProcessingMethodResources.IRC_NumberOfReinjections, new IRCDisplayProperties(this.NumberOfReInjections)}
                };

                return dict;
            }
        }

        #region Serialization code

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteProperty(
                ProcessingMethodResources.IRC_SourceInjection,
                this.SourceInjection);
            target.WriteProperty(
                ProcessingMethodResources.IRC_NumberOfReinjections,
                this.NumberOfReInjections.ToString());
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            this.SourceInjection = source.ReadKnownObject<StringValue>("SourceInjection", true);
            // Reading into the backing field skips the setter, so a stored 0 or negative count is
            // kept without an exception and no change event fires.
            source.ReadInteger("NumberOfReInjections", out this.m_NumberOfReInjections, true);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject("SourceInjection", this.SourceInjection);
            target.WriteInteger("NumberOfReInjections", this.NumberOfReInjections);
        }

        #endregion

        public override void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            writer.WriteObject(this.Name);
            writer.WriteObject(this.SourceInjection);
            writer.WriteInt(this.NumberOfReInjections);
        }

        public override object Clone()
        {
            // The new action gets the same SourceInjection instance, not a clone of it.
            return new InsertInjectionAction(this.SourceInjection, this.NumberOfReInjections);
        }

        public override void Update(IRCAction other)
        {
            InsertInjectionAction cast = other as InsertInjectionAction;
            if (cast != null)
            {
                // SourceInjection is updated first, so if other's count is below 1 the count
                // setter throws after the source has already changed.
                this.SourceInjection = cast.SourceInjection;
                this.NumberOfReInjections = cast.NumberOfReInjections;
            }
        }
    }
}
