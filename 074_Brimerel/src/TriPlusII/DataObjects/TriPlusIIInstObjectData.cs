/*
 * Groups one module object per instrument slot, covering cooled trays, four injector ports, fiber
 * conditioning, syringe, wash stations, rack, agitator, heatex stirrer, MHE adapter and water
 * removal. Each field is created up front, so none starts null. Clone delegates to
 * GenericUtilities.Clone.
 */
namespace Brimerel.TriPlusII.DataObjects
{
    using System;
    using Brimerel.TriPlusII.Utilities;
    public class TriPlusIIInstObjectData:ICloneable
    {
        #region public properties
        /// <summary>
        /// 保存从Instrument读入的各个模块信息对象
        /// </summary>
        public CooledTrayModule PrimaryCooledTray_Module = new CooledTrayModule();
        public CooledTrayModule SecondaryCooledTray_Module = new CooledTrayModule();
        public InjectorModule InjectorPortA_Module = new InjectorModule();
        public InjectorModule InjectorPortB_Module = new InjectorModule();
        public InjectorModule InjectorPortC_Module = new InjectorModule();
        public InjectorModule InjectorPortD_Module = new InjectorModule();
        /// <summary>
        /// This port is a plain InjectorModule, so its Type starts at the enum default rather than
        /// Conditioning, and ModuleID shows only the ID until Type is set.
        /// </summary>
        public InjectorModule FiberConditioningPort_Module = new InjectorModule();
        public SyringeModule Syringe_Module = new SyringeModule();
        public WashStationModule PreWashStation_Module = new WashStationModule();
        public WashStationModule SolventStation_Module = new WashStationModule();
        public WashStationModule IntStandardStation_Module = new WashStationModule();
        public RackModule Rack_Module = new RackModule();
		public AgitatorModule Agitator_Module = new AgitatorModule();
        public HeatexStirrerModule HeatexStirrer_Module = new HeatexStirrerModule();
        /// <summary>
        /// The MHE adapter uses the base Module, so its ModuleID is just the ID.
        /// </summary>
        public Module MHEAdapter_Module = new Module();
        public WaterRemovalModule WaterRemoval_Module = new WaterRemovalModule();
        #endregion

		#region ICloneable Members
		public object Clone()
		{
			return GenericUtilities.Clone(this);
		}
		#endregion ICloneable Members
    }
}
