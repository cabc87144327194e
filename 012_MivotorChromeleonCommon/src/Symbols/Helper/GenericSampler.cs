using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Common.Symbols.Helper
{
    /// <summary>What every sampler device publishes, whatever its driver.</summary>
    public static class GenericSampler
    {
        /// <summary>The property in which a sampler takes the volume it injects.</summary>
        private const string InjectVolumePropertyName = "Volume";

        /// <summary>The inject volume property of the sampler device; null when it has none.</summary>
        public static IProperty GetInjectVolumeProperty(IDevice device)
        {
            return device == null ? null : device.Child(InjectVolumePropertyName) as IProperty;
        }
    }
}
