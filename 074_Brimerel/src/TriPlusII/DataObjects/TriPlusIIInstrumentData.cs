/*
 * Lists the modules found on one instrument, grouped by kind, and answers feature questions about
 * them. Each list is XML-serialized with its own item element name, so renaming an XmlArrayItem
 * changes the XML these lists read and write. The IsHas methods scan the syringe list for one
 * syringe type or check the conditioning lists. Each returns false when the lists it inspects are
 * empty.
 */
namespace Brimerel.TriPlusII.DataObjects
{
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    [Serializable]
    [XmlRoot("TriPlusIIInstrumentData")]
    public class TriPlusIIInstrumentData : ValueObjectBase, ICloneable
    {
        #region Public Properties

        [XmlArrayItem("Injector", typeof(InjectorModule))]
        public List<InjectorModule> Injectors = new List<InjectorModule>();

        [XmlArrayItem("Syringe", typeof(SyringeModule))]
        public List<SyringeModule> Syringes = new List<SyringeModule>();

        [XmlArrayItem("WashStation", typeof(WashStationModule))]
        public List<WashStationModule> WashStations = new List<WashStationModule>();

		[XmlArrayItem("Rack", typeof(RackModule))]
		public List<RackModule> Racks = new List<RackModule>();

		/// <summary>
		/// Trays reuse RackModule but serialize as Tray elements, kept apart from Racks.
		/// </summary>
		[XmlArrayItem("Tray", typeof(RackModule))]
		public List<RackModule> Trays = new List<RackModule>();

		[XmlArrayItem("Agitator", typeof(AgitatorModule))]
		public List<AgitatorModule> Agitators = new List<AgitatorModule>();

		[XmlArrayItem("CooledTray", typeof(CooledTrayModule))]
		public List<CooledTrayModule> CooledTrays = new List<CooledTrayModule>();

        [XmlArrayItem("ConditioningStation", typeof(ConditioningStationModule))]
        public List<ConditioningStationModule> ConditioningStations = new List<ConditioningStationModule>();

        [XmlArrayItem("ArrowConditioningStation", typeof(ArrowConditioningStationModule))]
        public List<ArrowConditioningStationModule> ArrowConditioningStations = new List<ArrowConditioningStationModule>();

        [XmlArrayItem("HeatexStirrer", typeof(HeatexStirrerModule))]
        public List<HeatexStirrerModule> HeatexStirrers = new List<HeatexStirrerModule>();

        /// <summary>
        /// Barcode readers and adapters are plain Modules, carrying only ID and Address.
        /// </summary>
        [XmlArrayItem("Barcode", typeof(Module))]
        public List<Module> BarcodeReaders = new List<Module>();

        [XmlArrayItem("Adapter", typeof(Module))]
        public List<Module> Adapters = new List<Module>();

        [XmlArrayItem("WaterRemovalModule", typeof(WaterRemovalModule))]
        public List<WaterRemovalModule> WaterRemovalStations = new List<WaterRemovalModule>();
        /// <summary>
        /// XmlSerializer writes a byte array as base64 text. The field starts as an empty array
        /// rather than null.
        /// </summary>
        public byte[] ClientConfiguration = new byte[0];
        #endregion Public Properties

        /// <summary>
        /// Returns true at the first Itex syringe; later entries are not examined.
        /// </summary>
        public bool IsHasITEX()
        {
            foreach (SyringeModule syringeModule in this.Syringes)
            {
                if (syringeModule.Type == eSyringeType.Itex)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only Fiber counts here; FiberArrow syringes are reported by IsHasSPMEArrow instead, so a
        /// caller needing either must call both.
        /// </summary>
        public bool IsHasSPME()
        {
            foreach (SyringeModule syringeModule in this.Syringes)
            {
                if (syringeModule.Type == eSyringeType.Fiber)
                    return true;
            }
            return false;
        }

        public bool IsHasSPMEArrow()
        {
            foreach (SyringeModule syringeModule in this.Syringes)
            {

                if (syringeModule.Type == eSyringeType.FiberArrow)
                    return true;
            }
            return false;
        }

        public bool IsHasConditioningStation()
        {
            // Either plain or Arrow conditioning stations count. The Type values of the Injectors
            // list are not checked.
            if (this.ConditioningStations.Count > 0 || this.ArrowConditioningStations.Count > 0)
                return true;

            return false;
        }
        #region ICloneable Members
        public object Clone()
        {
            return Utilities.GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members
    }
}
