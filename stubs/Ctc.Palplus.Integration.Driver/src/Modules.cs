// Stand-in for the PAL integration driver library: the modules (tools, injectors, stations, trays)
// of the simulated autosampler, and the module kinds the project asks about with IsType<T>().
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ctc.Palplus.Integration.Driver
{
    public interface IModule
    {
        string Name { get; }

        Uri Address { get; }

        /// <summary>Name of the module's kind, as the device reports it.</summary>
        string ModuleTypeName { get; }

        ParameterCollection GetParameters();

        /// <summary>The module's parameters (e.g. a tray's "TrayType", "Count", "SlotIndex").</summary>
        ParameterCollection Parameters { get; }

        /// <summary>True when the module is of kind T (or a kind derived from it).</summary>
        bool IsType<T>();

        IModule GetChildByName(string name);

        /// <summary>A property of the module (e.g. "SyringeType"), or null when it has none.</summary>
        object this[string propertyName] { get; }
    }

    /// <summary>A reference to a module kind or instance by name.</summary>
    public class ModuleReference
    {
        public ModuleReference(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>The reference to the module at the address (its last path segment).</summary>
        public static ModuleReference FromAddress(Uri address)
        {
            return new ModuleReference(Uri.UnescapeDataString(address.Segments[address.Segments.Length - 1]));
        }
    }

    /// <summary>Module families that can be queried without naming a kind.</summary>
    public enum PalPlusModuleType
    {
        Agitators,
    }

    /// <summary>Resources mounted on the robot head.</summary>
    public enum PalPlusResourceType
    {
        Syringe,
    }

    /// <summary>A vial position of a tray.</summary>
    public interface ISamplePosition
    {
        /// <summary>Location text, e.g. "Tray1:5".</summary>
        string Location { get; }

        /// <summary>1-based index of the vial within its tray.</summary>
        int Index { get; }

        /// <summary>Address of the tray holding the vial.</summary>
        Uri TrayAddress { get; }
    }
}

namespace Ctc.Palplus.Integration.Driver.Modules
{
    public interface ITool { }
    public interface IToolLiquid : ITool { }
    public interface IToolGas : ITool { }
    public interface IToolItex : ITool { }
    public class ToolSPME : ITool { }
    public class ToolSPME2 : ITool { }
    public class ToolSPMEArrow : ITool { }

    public interface IInjector { }
    public class Injector : IInjector { }
    public class OcInjector : Injector { }
    public class ArrowInjector : Injector { }

    public interface IWashStation { }
    public class StandardWashStation : IWashStation { }
    public class LargeVolumeWashStation : IWashStation { }
    public class FastWashStation : IWashStation { }

    public interface IAgitator { }
    public interface IStack { }
    public interface ITray { }
    public interface IRack { }
    public class WasteDescription { }
}

namespace Ctc.Palplus.Integration.Driver.Implementation
{
    using Ctc.Palplus.Integration.Driver.Modules;

    /// <summary>
    /// A module of the simulated autosampler: its kind decides what IsType and QueryModules find.
    /// </summary>
    public class SimulatedModule : IModule
    {
        private readonly ParameterCollection m_parameters = new ParameterCollection();
        private readonly List<SimulatedModule> m_children = new List<SimulatedModule>();

        public SimulatedModule(string name, Type kind, SimulatedModule parent = null)
        {
            Name = name;
            Kind = kind;
            Address = new Uri((parent == null ? "pal://system/" : parent.Address.AbsoluteUri + "/") + Uri.EscapeDataString(name));
            if (parent != null)
            {
                parent.m_children.Add(this);
            }
        }

        public string Name { get; private set; }

        public Uri Address { get; private set; }

        public Type Kind { get; private set; }

        public string ModuleTypeName
        {
            get { return Kind.Name; }
        }

        public IEnumerable<SimulatedModule> Children
        {
            get { return m_children; }
        }

        public ParameterCollection Parameters
        {
            get { return m_parameters; }
        }

        public ParameterCollection GetParameters()
        {
            return m_parameters;
        }

        public bool IsType<T>()
        {
            return typeof(T).IsAssignableFrom(Kind);
        }

        /// <summary>True when the kind, one of its bases or interfaces has the given name.</summary>
        public bool IsKindNamed(string kindName)
        {
            for (Type t = Kind; t != null; t = t.BaseType)
            {
                if (t.Name == kindName)
                {
                    return true;
                }
            }
            return Kind.GetInterfaces().Any(i => i.Name == kindName);
        }

        public object this[string propertyName]
        {
            get { return m_parameters.GetValue(propertyName); }
        }

        public IModule GetChildByName(string name)
        {
            return m_children.FirstOrDefault(c => c.Name == name);
        }
    }

    public class SimulatedSamplePosition : ISamplePosition
    {
        public SimulatedSamplePosition(SimulatedModule tray, int index)
        {
            Index = index;
            TrayAddress = tray.Address;
            Location = tray.Name + ":" + index;
        }

        public string Location { get; private set; }

        public int Index { get; private set; }

        public Uri TrayAddress { get; private set; }
    }
}
