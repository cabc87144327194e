// Namespace Mivotor.Chromeleon.Instruments.Client: the consumables (columns and other parts) the devices of an
// instrument report as installed, written from the callers in 044 (the consumables check and its details).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>The sizes a consumable fits (combined: the sizes all parts fit; Unknown when they share none).</summary>
    [Flags]
    public enum ConsumableSizes
    {
        Unknown = 0,
        Microbore = 0x01,
        Standardbore = 0x02,
        Analytical = 0x04,
        SemiPrep = 0x08,
        Prep = 0x10,
        Bore1mm = 0x20,
        Capillary = 0x40,
        /// <summary>A part that fits every size.</summary>
        Generic = Microbore | Standardbore | Analytical | SemiPrep | Prep | Bore1mm | Capillary,
    }

    /// <summary>A consumable installed in a device.</summary>
    public interface IConsumable
    {
        [DisplayName("Device")]
        string DeviceName { get; }

        [DisplayName("Id")]
        string Id { get; }

        [DisplayName("Serial Number")]
        string SerialNumber { get; }

        [DisplayName("Description")]
        string Description { get; }

        [DisplayName("Chemistry")]
        string Chemistry { get; }

        [DisplayName("Size")]
        ConsumableSizes Size { get; }

        [DisplayName("Best Used By")]
        DateTimeOffset BestUsedByDate { get; }

        /// <summary>Whether the device tracks the part; null when it cannot tell.</summary>
        [DisplayName("Tracking")]
        bool? Tracking { get; }

        /// <summary>Where the part's documentation is; empty when it has none.</summary>
        [Browsable(false)]
        string Url { get; }

        /// <summary>The device command that stops tracking the part; empty when the device has none.</summary>
        [Browsable(false)]
        string IgnoreCommand { get; }

        [Browsable(false)]
        string TrackCommand { get; }

        /// <summary>The device command that reads the part's details again.</summary>
        [Browsable(false)]
        string UpdateDetailsCommand { get; }

        /// <summary>Whether Details has been read from the device.</summary>
        [Browsable(false)]
        bool DetailsReady { get; }

        /// <summary>The part's history records (injections, runs) as the device keeps them.</summary>
        [Browsable(false)]
        IList<ConsumableDetail> Details { get; }
    }

    /// <summary>A history record of a consumable.</summary>
    public class ConsumableDetail
    {
        public ConsumableDetail(DateTimeOffset time, string description, string value)
        {
            Time = time;
            Description = description;
            Value = value;
        }

        [DisplayName("Time")]
        public DateTimeOffset Time { get; private set; }

        [DisplayName("Description")]
        public string Description { get; private set; }

        [DisplayName("Value")]
        public string Value { get; private set; }
    }

    /// <summary>What a device reports of its consumables.</summary>
    public class DeviceConsumablesInfo
    {
        public DeviceConsumablesInfo(IEnumerable<IConsumable> installedConsumables, string rescanCommand, string approveCommand, bool approved, bool busy)
        {
            InstalledConsumables = installedConsumables.ToList();
            RescanCommand = rescanCommand;
            ApproveCommand = approveCommand;
            Approved = approved;
            Busy = busy;
        }

        public IList<IConsumable> InstalledConsumables { get; private set; }

        /// <summary>The device command that reads the installed parts again; empty when the device has none.</summary>
        public string RescanCommand { get; private set; }

        /// <summary>The device command that approves the installed parts; empty when the device has none.</summary>
        public string ApproveCommand { get; private set; }

        /// <summary>Whether the user approved the installed parts.</summary>
        public bool Approved { get; private set; }

        /// <summary>Whether the device is reading its parts.</summary>
        public bool Busy { get; private set; }
    }

    /// <summary>The properties of consumables and their details that the consumables grids show as columns.</summary>
    public static class ConsumablesHelper
    {
        public static PropertyDescriptorCollection ConsumableProperties
        {
            get { return Browsable(TypeDescriptor.GetProperties(typeof(IConsumable))); }
        }

        public static PropertyDescriptorCollection ConsumableDetailsProperties
        {
            get { return Browsable(TypeDescriptor.GetProperties(typeof(ConsumableDetail))); }
        }

        private static PropertyDescriptorCollection Browsable(PropertyDescriptorCollection properties)
        {
            return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Where(property => property.IsBrowsable).ToArray());
        }
    }
}
