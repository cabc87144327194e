/*
 * Holds the settings of a recalculation action that extracts data from an amperometry chart: a
 * spectral field name, a result channel, a scan number kept in Wavelength, and two flags. Each
 * setting sits in a backing field whose setter raises OnPropertyChanged only when the value really
 * changes. The constructors, ReadFrom, Clone and Update all assign through those setters. There
 * are two writers: the formatted WriteTo writes strings under localized resource labels, while the
 * structured WriteTo writes typed values under fixed names that ReadFrom reads back in the same
 * order. AddToHash writes the name followed by the result channel, scan and flags.
 */
using Mivotor.Common.Serialization;
using System.Collections.Specialized;
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An <seealso cref="IRCAction">Invariant Recalculation Action</seealso>
    /// for extracting data from an Amperometry chart
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class ExtractFromAmperometryAction : IRCAction
    {
        private StringValue m_SpectralFieldName;
        /// <summary>
        /// The name of channel that contains the spectral data
        /// </summary>
        public StringValue SpectralFieldName
        {
            get { return this.m_SpectralFieldName; }
            set
            {
                // The change test compares the wrapped Value strings, so a new StringValue holding
                // the same text keeps the old instance and raises no event. Whenever either side
                // is null, the assignment and event always happen, even when null replaces null.
                if (this.m_SpectralFieldName == null ||
                    value == null ||
                    this.m_SpectralFieldName.Value != value.Value)
                {
                    this.m_SpectralFieldName = value;
                    this.OnPropertyChanged("SpectralFieldName");
                }
            }
        }

        private StringValue m_ResultChannel;
        /// <summary>
        /// The channel onto which the results should be appended
        /// </summary>
        public StringValue ResultChannel
        {
            get
            {
                return this.m_ResultChannel;
            }
            set
            {
                // Same rule as SpectralFieldName: an equal Value is ignored, and a null on either
                // side always assigns and notifies.
                if (this.m_ResultChannel == null ||
                    value == null ||
                    this.m_ResultChannel.Value != value.Value)
                {
                    this.m_ResultChannel = value;
                    this.OnPropertyChanged("ResultChannel");
                }
            }
        }

        private bool m_ExtractIntegratedData;
        /// <summary>
        /// True if the integrated data should be extracted
        /// </summary>
        public bool ExtractIntegratedData
        {
            get { return this.m_ExtractIntegratedData; }
            set
            {
                if (this.m_ExtractIntegratedData != value)
                {
                    this.m_ExtractIntegratedData = value;
                    this.OnPropertyChanged("ExtractIntegratedData");
                }
            }
        }

        /// <summary>
        /// Holds the scan number that DisplayProperties and the formatted writer show under the
        /// Scan label; the default constructor leaves it at zero.
        /// </summary>
        private int m_Wavelength;
        /// <summary>
        /// The scan to extract
        /// </summary>
        public int Wavelength
        {
            get
            {
                return this.m_Wavelength;
            }
            set
            {
                if (this.m_Wavelength != value)
                {
                    this.m_Wavelength = value;
                    this.OnPropertyChanged("Wavelength");
                }
            }
        }

        private bool m_UseInterpolation;
        /// <summary>
        /// True if interpolation should be used
        /// </summary>
        public bool UseInterpolation
        {
            get
            {
                return this.m_UseInterpolation;
            }
            set
            {
                if (this.m_UseInterpolation != value)
                {
                    this.m_UseInterpolation = value;
                    this.OnPropertyChanged("UseInterpolation");
                }
            }
        }

        /// <summary>
        /// These three auto-properties raise no change event and are not written, read, hashed,
        /// cloned or copied by Update anywhere in this class.
        /// </summary>
        public double LegacyDetectorRangeMax { get; set; }

        public double LegacyFactor { get; set; }

        public IList<IntegrationInterval> IntegrationIntervals { get; set; }

        public ExtractFromAmperometryAction()
        {
            // Assigning through the setters fires events for SpectralFieldName and ResultChannel,
            // because their fields start null. Wavelength 0 and the two false flags equal the
            // field defaults, so those setters fire nothing.
            this.SpectralFieldName = new StringValue();
            this.ResultChannel = new StringValue();
            this.Wavelength = 0;
            this.UseInterpolation = false;
            this.ExtractIntegratedData = false;
        }

        public ExtractFromAmperometryAction(
            StringValue spectralFieldName,
            StringValue resultChannel,
            int wavelength,
            bool useInterpolation,
            bool extractIntegratedData)
        {
            // Arguments are stored as given, null StringValues included, and the Wavelength setter
            // applies no range check.
            this.SpectralFieldName = spectralFieldName;
            this.ResultChannel = resultChannel;
            this.Wavelength = wavelength;
            this.UseInterpolation = useInterpolation;
            this.ExtractIntegratedData = extractIntegratedData;
        }

        private static List<Type> m_KnownTypeList;
        /// <summary>
        /// Named by the CmDataContract attribute's KnownTypes setting. The list is built on the
        /// first call and the same list is returned afterwards, naming StringValue as the extra
        /// type for this contract.
        /// </summary>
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
                // A fresh StringValue is built from the resource text on every read, so each
                // caller gets its own instance.
                return new StringValue(
                    new TypeString(
                        255,
                        ProcessingMethodResources.IRCActionName_ExtractFromAmperometry,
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
                return IRCActionType.ExtractAmperometry;
            }
        }

        /// <summary>
        /// <see cref="IRCAction.DisplayProperties"/>
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            get
            {
                // Entries keep insertion order: field name, result channel, scan, interpolation,
                // then integrated data. The scan appears under the IRC_Scan label although it is
                // held in Wavelength.
                OrderedDictionary dict = new OrderedDictionary()
                {
                    {ProcessingMethodResources.IRC_SpectralFieldName, new IRCDisplayProperties(this.SpectralFieldName)},
                    {ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(this.ResultChannel) },
                    {ProcessingMethodResources.IRC_Scan, new IRCDisplayProperties(this.Wavelength)},
                    {ProcessingMethodResources.IRC_UseInterpolation, new IRCDisplayProperties((UseInterpolation))},
                    {ProcessingMethodResources.IRC_ExtractIntegratedData, new IRCDisplayProperties((ExtractIntegratedData))}
                };
                return dict;
            }
        }

        #region Serialization code

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Base settings go first, then each value as a string under its resource label; for
            // example, Wavelength 42 and UseInterpolation true are written as "42" and "True".
            base.WriteTo(target);
            target.WriteProperty(ProcessingMethodResources.IRC_SpectralFieldName, this.SpectralFieldName);
            target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, this.ResultChannel);
            target.WriteProperty(ProcessingMethodResources.IRC_Scan, this.Wavelength.ToString());
            target.WriteProperty(ProcessingMethodResources.IRC_UseInterpolation, this.UseInterpolation.ToString());
            target.WriteProperty(ProcessingMethodResources.IRC_ExtractIntegratedData, this.ExtractIntegratedData.ToString());
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            // These names match the structured WriteTo below, not the resource labels of the
            // formatted one. Each value goes through its setter, so a change event fires for any
            // value that differs from the current one.
            this.SpectralFieldName = source.ReadKnownObject<StringValue>("SpectralFieldName", true);
            this.ResultChannel = source.ReadKnownObject<StringValue>("ResultChannel", true);
            int wavelength;
            source.ReadInteger("Wavelength", out wavelength, true);
            this.Wavelength = wavelength;

            bool useInterP;
            source.ReadBoolean("UseInterpolation", out useInterP, true);
            this.UseInterpolation = useInterP;

            // The useInterP local is reused for the second flag; as an out argument it is always
            // overwritten by ReadBoolean, so nothing carries over from UseInterpolation.
            source.ReadBoolean("ExtractIntegratedData", out useInterP, true);
            this.ExtractIntegratedData = useInterP;
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            // Names and order mirror ReadFrom, so changing either side alone breaks reading stored
            // actions.
            base.WriteTo(target);
            target.WriteObject("SpectralFieldName", this.SpectralFieldName);
            target.WriteObject("ResultChannel", this.ResultChannel);
            target.WriteInteger("Wavelength", this.Wavelength);
            target.WriteBoolean("UseInterpolation", this.UseInterpolation);
            target.WriteBoolean("ExtractIntegratedData", this.ExtractIntegratedData);
        }

        #endregion

        public override void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            // The order of the writes is part of the hash; swapping the Wavelength and a flag
            // write gives a different hash for the same action.
            writer.WriteObject(this.Name);
            writer.WriteObject(this.ResultChannel);
            writer.WriteInt(this.Wavelength);
            writer.WriteBool(this.UseInterpolation);
            writer.WriteBool(this.ExtractIntegratedData);
        }

        public override object Clone()
        {
            // Each StringValue is passed through its own Clone, unlike Update, which shares the
            // instances. The constructor's setters then raise change events on the new object.
            return new ExtractFromAmperometryAction(
                this.SpectralFieldName.Clone() as StringValue,
                this.ResultChannel.Clone() as StringValue,
                this.Wavelength,
                this.UseInterpolation,
                this.ExtractIntegratedData);
        }

        public override void Update(IRCAction other)
        {
            // An action of another type is ignored without error. On a match, both StringValues
            // are taken by reference from other, and each setter decides whether to raise its
            // event.
            ExtractFromAmperometryAction cast = other as ExtractFromAmperometryAction;
            if (cast != null)
            {
                this.SpectralFieldName = cast.SpectralFieldName;
                this.ResultChannel = cast.ResultChannel;
                this.Wavelength = cast.Wavelength;
                this.UseInterpolation = cast.UseInterpolation;
                this.ExtractIntegratedData = cast.ExtractIntegratedData;
            }
        }
    }
}
