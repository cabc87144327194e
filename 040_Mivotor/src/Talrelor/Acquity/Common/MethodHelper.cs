/*
 * Reads module settings out of a system method XML tree for a given device configuration. Every
 * query first finds the device's section through Section, then reads attributes by name through
 * Value and converts them with ConversionHelper; channel queries go one element deeper through
 * ChannelNode. A missing method, configuration, identifier, section, element or attribute flows
 * through as null instead of throwing, so callers see null, false or a default value. The class
 * holds no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Talrelor.Acquity.Common
{
    /// <summary>
    /// Reads the system method: each module has a section (element named by the module's
    /// MethodNodeIdentifier) whose attributes hold its settings; each channel an element (named by
    /// ChannelEnabledMethodElement) in it with Enabled, Wavelength, Wavelength2, Resolution and
    /// DataMode attributes.
    /// </summary>
    public class MethodHelper
    {
        private static XmlNode Section(XmlNode method, DeviceConfig config)
        {
            if (method == null || config == null || string.IsNullOrEmpty(config.MethodNodeIdentifier))
            {
                return null;
            }
            // The descendant-or-self axis returns the first element with that name at any depth in
            // document order, including the method node itself.
            return method.SelectSingleNode("descendant-or-self::" + config.MethodNodeIdentifier);
        }

        private static string Value(XmlNode node, string attribute)
        {
            // Covers a null node and nodes without attributes, so every caller may pass the result
            // of a failed lookup straight in.
            XmlAttribute found = node == null || node.Attributes == null ? null : node.Attributes[attribute];
            return found == null ? null : found.Value;
        }

        private static XmlNode ChannelNode(XmlNode method, DeviceConfig device, ChannelConfig channel)
        {
            XmlNode section = Section(method, device);
            // A bare element name is a child-axis path: only direct children of the section match,
            // and the first one wins.
            return section == null || channel == null || string.IsNullOrEmpty(channel.ChannelEnabledMethodElement)
                ? null
                : section.SelectSingleNode(channel.ChannelEnabledMethodElement);
        }

        /// <summary>
        /// Always builds an object, even for a null node; its values then come from null attribute
        /// strings.
        /// </summary>
        private static ChannelProperties Properties(XmlNode node)
        {
            return new ChannelProperties
            {
                WaveLength1 = ConversionHelper.ConvertStrToDouble(Value(node, "Wavelength")),
                WaveLength2 = ConversionHelper.ConvertStrToDouble(Value(node, "Wavelength2")),
                Resolution = ConversionHelper.ConvertStrToDouble(Value(node, "Resolution")),
                DataMode = Value(node, "DataMode")
            };
        }

        /// <summary>The settings of the device's 2D channels in the order of its configuration, or null without a method section.</summary>
        public IList<ChannelProperties> Extract2DChannelInfos(XmlNode method, DeviceConfig config)
        {
            // An empty Channels list gives an empty list, not null.
            if (Section(method, config) == null || config.Channels == null)
            {
                return null;
            }
            // Exactly one entry per configured channel, in configuration order, so indexes line up
            // with config.Channels even when a channel's element is missing.
            return config.Channels.Select(c => Properties(ChannelNode(method, config, c))).ToList();
        }

        /// <summary>The settings of the detector's 3D channels (Wavelength..Wavelength2 the range).</summary>
        public IList<ChannelProperties> Extract3DChannelInfos(XmlNode method, DetectorConfig config)
        {
            if (Section(method, config) == null || config.Channels3D == null)
            {
                return null;
            }
            return config.Channels3D.Select(c => Properties(ChannelNode(method, config, c))).ToList();
        }

        public bool IsChannelActive(XmlNode method, DeviceConfig device, ChannelConfig channel)
        {
            // Anything but a converted true, including a missing element or attribute, counts as
            // inactive.
            return ConversionHelper.ConvertStrToBoolean(Value(ChannelNode(method, device, channel), "Enabled")) == true;
        }

        public bool? IsDualModeActivated(XmlNode method, DeviceConfig config)
        {
            // Unlike IsChannelActive, the nullable result is passed through, so callers can tell
            // "absent" from "false".
            return ConversionHelper.ConvertStrToBoolean(Value(Section(method, config), "DualMode"));
        }

        /// <summary>The time of the last gradient step (Gradient/Step elements, attribute Time, minutes).</summary>
        public bool ExtractGradientRuntimeFromMethod(XmlNode method, DeviceConfig config, out double runtime)
        {
            runtime = 0;
            XmlNode section = Section(method, config);
            if (section == null)
            {
                return false;
            }
            // Steps whose Time converts to no value are dropped before the maximum is taken.
            var times = section.SelectNodes("Gradient/Step").Cast<XmlNode>()
                .Select(s => ConversionHelper.ConvertStrToDouble(Value(s, "Time"))).Where(t => t.HasValue).ToList();
            if (times.Count == 0)
            {
                return false;
            }
            // This is the largest time, not the last in document order: for times 0, 5.5 and 2 the
            // runtime is 5.5.
            runtime = times.Max().Value;
            return true;
        }

        public bool? GetNoInjectionPropertyValue(XmlNode method, DeviceConfig config)
        {
            return ConversionHelper.ConvertStrToBoolean(Value(Section(method, config), "NoInjection"));
        }

        public bool? IsFullLoopSelected(XmlNode method, DeviceConfig config)
        {
            return ConversionHelper.ConvertStrToBoolean(Value(Section(method, config), "FullLoop"));
        }

        public bool CheckSampleOverlapped(XmlNode method, DeviceConfig config)
        {
            // A missing or unreadable Overlapped attribute reads as false.
            return ConversionHelper.ConvertStrToBoolean(Value(Section(method, config), "Overlapped")) == true;
        }

        public ScanInfo ExtractScanChannelInfos(XmlNode method, DeviceConfig config)
        {
            XmlNode section = Section(method, config);
            if (section == null)
            {
                return null;
            }
            // Read as a double and then cast, so a fractional value is truncated toward zero:
            // "2.7" gives 2.
            double? scanType = ConversionHelper.ConvertStrToDouble(Value(section, "ScanType"));
            return new ScanInfo
            {
                ScanType = scanType.HasValue ? (int?)scanType.Value : null,
                FixedWaveLength = ConversionHelper.ConvertStrToDouble(Value(section, "FixedWavelength"))
            };
        }

        public int? GetDetecorMode(XmlNode method, DeviceConfig config)
        {
            double? mode = ConversionHelper.ConvertStrToDouble(Value(Section(method, config), "DetectorMode"));
            // Same truncating conversion as ScanType.
            return mode.HasValue ? (int?)mode.Value : null;
        }

        /// <summary>The channels of the active channels list (Channel elements: Id, Name, DataType, SamplingRate, YUnit), or null.</summary>
        public IList<ChannelInfo> InterpretActiveChannelsFromMethod(XmlNode activeChannels)
        {
            if (activeChannels == null)
            {
                return null;
            }
            var result = new List<ChannelInfo>();
            // Matches Channel elements at any depth in document order, including activeChannels
            // itself.
            foreach (XmlNode node in activeChannels.SelectNodes("descendant-or-self::Channel"))
            {
                AcquityDataType type;
                // A missing DataType becomes an empty string, which fails to parse. The TryParse
                // result is ignored, so an unknown or missing type leaves the enum's default
                // value.
                Enum.TryParse(Value(node, "DataType") ?? string.Empty, true, out type);
                result.Add(new ChannelInfo
                {
                    ChannelId = Value(node, "Id"),
                    AcquityDisplayName = Value(node, "Name"),
                    DataType = type,
                    SamplingRate = ConversionHelper.ConvertStrToDouble(Value(node, "SamplingRate")) ?? 0,
                    YUnit = Value(node, "YUnit") ?? string.Empty
                });
            }
            return result;
        }
    }
}
