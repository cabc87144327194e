using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>Finds the devices of a kind in an instrument's symbol table and reads what they publish.</summary>
    public static class DeviceHelper
    {
        /// <summary>The command a sampler (or a manual injection valve) injects with.</summary>
        private const string InjectCommandName = "Inject";

        /// <summary>The property in which a sampler publishes the description of its trays.</summary>
        private const string TrayDescriptionName = "_TrayDescription";

        /// <summary>The property in which a device tells whether it is connected (1) or not (0).</summary>
        private const string ConnectedName = "Connected";

        /// <summary>The property in which a device tells whether it only simulates the hardware (1) or not (0).</summary>
        private const string SimulationName = "Simulation";

        /// <summary>What an inject device must be to be offered (flags).</summary>
        [System.Flags]
        public enum InjectDeviceRequirement
        {
            None = 0,
            /// <summary>The device is connected.</summary>
            IsConnected = 1,
            /// <summary>The device is no simulation (it publishes no Simulation property of 1).</summary>
            NonSimulation = 2,
            /// <summary>Devices without autosampler support (that publish no trays) are left out.</summary>
            NoAutosamplerSupport = 4,
            /// <summary>Manual injection valves (inject devices without trays or a sampler's tray description) are left out.</summary>
            NoManualInject = 8,
        }

        /// <summary>The devices of the symbol table that inject: those with an Inject command, in the order of the table.</summary>
        public static IEnumerable<IDevice> GetInjectDevices(this ISymbolTable symbolTable)
        {
            return symbolTable.Devices.OfType<IDevice>().Where(device => device.Child(InjectCommandName) != null);
        }

        /// <summary>The inject devices of the symbol table that meet the requirements.</summary>
        public static IEnumerable<IDevice> GetInjectDevices(this ISymbolTable symbolTable, InjectDeviceRequirement requirements)
        {
            IEnumerable<IDevice> devices = symbolTable.GetInjectDevices();
            if ((requirements & InjectDeviceRequirement.IsConnected) != 0)
            {
                devices = devices.Where(IsConnected);
            }
            if ((requirements & InjectDeviceRequirement.NonSimulation) != 0)
            {
                devices = devices.Where(device => !IsSimulated(device));
            }
            if ((requirements & (InjectDeviceRequirement.NoAutosamplerSupport | InjectDeviceRequirement.NoManualInject)) != 0)
            {
                devices = devices.Where(device => device.Child(TrayDescriptionName) != null);
            }
            return devices;
        }

        private static bool IsSimulated(IDevice device)
        {
            var simulation = device.Child(SimulationName) as INumericProperty;
            IValue value = simulation == null ? null : simulation.OnlineSymbolValue;
            var number = value as INumericValue;
            return number != null && number.Value.HasValue && number.Value.Value != 0;
        }

        private static bool IsConnected(IDevice device)
        {
            var connected = device.Child(ConnectedName) as INumericProperty;
            IValue value = connected == null ? null : connected.OnlineSymbolValue;
            var number = value as INumericValue;
            return number != null && number.Value.HasValue && number.Value.Value != 0;
        }

        /// <summary>The id of the driver that serves the device (its DriverID property), or null.</summary>
        public static string GetDriverID(this IDevice device)
        {
            var driverId = device.Child("DriverID") as IStringProperty;
            return driverId == null || driverId.OnlineSymbolValue == null ? null : driverId.OnlineSymbolValue.BindingValue;
        }

        /// <summary>The devices of the table and, below each, the devices it owns, depth first.</summary>
        public static IEnumerable<IDevice> GetAllSubDevicesRecursive(this ISymbolTable symbolTable)
        {
            return symbolTable.Children.SelectMany(SubDevices);
        }

        private static IEnumerable<IDevice> SubDevices(ISymbol symbol)
        {
            var device = symbol as IDevice;
            if (device == null)
                return Enumerable.Empty<IDevice>();
            return new[] { device }.Concat((device.Children ?? Enumerable.Empty<ISymbol>()).SelectMany(SubDevices));
        }

        /// <summary>The channel devices of the symbol table, in the order of the table.</summary>
        public static IEnumerable<IDevice> GetAllChannels(ISymbolTable symbolTable)
        {
            return symbolTable.Devices.OfType<IDevice>().Where(device => device.Type == SymbolType.Channel);
        }

        /// <summary>
        /// The positions of the trays the device describes, in the order of its tray description; none when
        /// the device publishes no tray description.
        /// </summary>
        public static IEnumerable<RackPosition> GetRackPositions(IDevice device)
        {
            string trayDefinition;
            if (!TryGetTrayDefinition(device, out trayDefinition))
            {
                return Enumerable.Empty<RackPosition>();
            }

            return new RackDescription(trayDefinition).Tubes.Select(tube => new RackPosition(tube.PositionPrefix, tube.Name));
        }

        /// <summary>The description of the device's trays; false (and null) when the device publishes none.</summary>
        public static bool TryGetTrayDefinition(IDevice device, out string trayDefinition)
        {
            var trayDescription = device.Child(TrayDescriptionName) as IStringProperty;
            IValue value = trayDescription == null ? null : trayDescription.OnlineSymbolValue;
            trayDefinition = value == null || string.IsNullOrEmpty(value.BindingValue) ? null : value.BindingValue;
            return trayDefinition != null;
        }
    }
}
