namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The sample types as the numbers an injection's type holds (<see cref="IInjection.Type"/>).
    /// </summary>
    public static class InjectionType
    {
        public const double Unknown = (double)SampleType.Unknown;
        public const double Blank = (double)SampleType.Blank;
        public const double Validation = (double)SampleType.Validation;
        public const double Standard = (double)SampleType.Standard;
        public const double Matrix = (double)SampleType.Matrix;
        public const double Spiked = (double)SampleType.Spiked;
        public const double Unspiked = (double)SampleType.Unspiked;
    }
}
