namespace Mivotor.Chromeleon.Common
{
    /// <summary>The purposes (<see cref="ItemHashOptions"/>) a hash writer tells its data about.</summary>
    public static class HashWriterOptions
    {
        public const ItemHashOptions None = ItemHashOptions.None;

        /// <summary>The hash secures an electronic signature and is computed with a strong algorithm.</summary>
        public const ItemHashOptions StrongHashAlgorithm = ItemHashOptions.ForElectronicSignature;
    }
}
