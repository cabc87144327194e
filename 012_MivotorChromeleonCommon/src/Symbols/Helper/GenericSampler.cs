using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Common.Symbols.Helper
{
    /// <summary>What every sampler device publishes, whatever its driver.</summary>
    public static class GenericSampler
    {
        /// <summary>The property in which a sampler takes the volume it injects.</summary>
        private const string InjectVolumePropertyName = "Volume";

        /// <summary>The property in which a sampler takes the position it injects from.</summary>
        private const string InjectPositionPropertyName = "Position";

        /// <summary>The inject volume property of the sampler device; null when it has none.</summary>
        public static IProperty GetInjectVolumeProperty(IDevice device)
        {
            return device == null ? null : device.Child(InjectVolumePropertyName) as IProperty;
        }

        /// <summary>The inject position property of the sampler device; null when it has none.</summary>
        public static IProperty GetInjectPositionProperty(IDevice device)
        {
            return device == null ? null : device.Child(InjectPositionPropertyName) as IProperty;
        }
    }
}
