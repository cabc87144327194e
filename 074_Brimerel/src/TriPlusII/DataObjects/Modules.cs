/*
 * Defines the XML-serializable module types that describe instrument hardware, all built on
 * ValueObjectBase. Module carries an ID and an address. Subclasses add type, volume, length or
 * description fields and override ModuleID to append those details in parentheses after the ID.
 * The leaf classes implement ICloneable through GenericUtilities.Clone. The two
 * conditioning-station classes only preset the injector type in their constructors.
 */
using System;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Utilities;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    [Serializable]
    [XmlRoot("Module")]
    public class Module : ValueObjectBase
    {
        /// <summary>
        /// The default ID is the General_None resource text, so a module never filled in reports
        /// that text from ModuleID rather than an empty string.
        /// </summary>
        public string ID = ResourceUtility.GetString("General_None");
        public string Address = string.Empty;

        /// <summary>
        /// The base result is the bare ID; the overrides below fall back to it when they have
        /// nothing to add.
        /// </summary>
        public virtual string ModuleID()
        {
            return this.ID;
        }
    }

    [Serializable]
    [XmlRoot("CooledTrayModule")]
    public class CooledTrayModule : Module, ICloneable
    {
        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members
    }

    [Serializable]
    [XmlRoot("Injector")]
    public class InjectorModule : Module, ICloneable
    {
        public eInjectorType Type;

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public override string ModuleID()
        {
            // Only Arrow and OC get a suffix from EnumToString. Other types fall through to the
            // bare ID, including the Conditioning and ArrowConditioning values set by the
            // subclasses below.
            if (Type == eInjectorType.Arrow)
                return ID + " (" + EnumToStringUtility.EnumToString(this.Type) + ")";
            else if (Type == eInjectorType.OC)
                return ID + " (" + EnumToStringUtility.EnumToString(this.Type) + ")";
 
            return base.ModuleID();
        }
    }

    [Serializable]
    [XmlRoot("ConditioningStationModule")]
    public class ConditioningStationModule : InjectorModule
    {
        /// <summary>
        /// XmlSerializer calls this parameterless constructor and then assigns any Type value
        /// present in the XML, so a serialized Type overrides this preset.
        /// </summary>
        public ConditioningStationModule()
        {
            this.Type = eInjectorType.Conditioning;
        }
    }

    [Serializable]
    [XmlRoot("ArrowConditioningStationModule")]
    public class ArrowConditioningStationModule : InjectorModule
    {
        public ArrowConditioningStationModule()
        {
            this.Type = eInjectorType.ArrowConditioning;
        }
    }

    [Serializable]
    [XmlRoot("HeatexStirrerModule")]
    public class HeatexStirrerModule : Module, ICloneable
    {
        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members
    }

    [Serializable]
    [XmlRoot("Syringe")]
    public class SyringeModule : Module, ICloneable
    {
        public double Volume;

        public double Length;

        public eSyringeType Type;

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public override string ModuleID()
        {
            // A syringe whose Type still holds the enum's default value reports only its ID; the
            // switch is not reached.
            if (this.Type == default(eSyringeType))
                return this.ID;

            switch (this.Type)
            {
                // Fiber tools show only their length, e.g. ID "S" with Length 10 gives "S (10mm)".
                case eSyringeType.Fiber:
                case eSyringeType.FiberArrow:
                    return this.ID + " (" + this.Length + "mm)";
                default:
                    // Every other type shows volume and length, e.g. Volume 10 and Length 57 give
                    // "S (10µL, 57mm)". The doubles are formatted with the current culture.
                    return this.ID + " (" + this.Volume + "µL, " + this.Length + "mm)";
            }
        }
    }

    [Serializable]
    [XmlRoot("WashStation")]
    public class WashStationModule : Module, ICloneable
    {
        public eModuleWashStationType Type;

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public override string ModuleID()
        {
            switch (this.Type)
            {
                // None is the only type shown without a suffix.
                case eModuleWashStationType.None:
                    return this.ID;
                default:
                    return this.ID + " (" + EnumToStringUtility.EnumToString(this.Type) + ")";
            }
        }
    }

    [Serializable]
    [XmlRoot("WaterRemovalStation")]
    public class WaterRemovalModule : Module, ICloneable
    {
        public eModuleWaterRemovalStationType Type;

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public override string ModuleID()
        {
            switch (this.Type)
            {
                // As with wash stations, None reports the bare ID and every other type adds its
                // EnumToString text.
                case eModuleWaterRemovalStationType.None:
                    return this.ID;
                default:
                    return this.ID + " (" + EnumToStringUtility.EnumToString(this.Type) + ")";
            }
        }
    }

    [Serializable]
    [XmlRoot("Rack")]
    public class RackModule : Module, ICloneable
    {
        public string Description = "";
        public string TrayType = "";

        /// <summary>
        /// Count starts at 54 and keeps that value unless the XML supplies one.
        /// </summary>
        public int Count = 54;

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public override string ModuleID()
        {
            // Description controls the suffix: without it, TrayType is ignored even when set. E.g.
            // Description "D" alone gives "ID (D)", and with TrayType "T" it gives "ID (D T)".
            if (String.IsNullOrEmpty(this.Description))
                return this.ID;

            if (String.IsNullOrEmpty(this.TrayType))
                return this.ID + " (" + this.Description + ")";

            return this.ID + " (" + this.Description + " " + this.TrayType + ")";
        }
    }

    [Serializable]
    [XmlRoot("Agitator")]
    public class AgitatorModule : Module, ICloneable
    {
        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members
    }
}
