namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// MsScanType constants.
    /// </summary>
    public static class MsScanType
    {
        /// <summary>Full scan.</summary>
        public static readonly string Full = "FULL";

        /// <summary>Z Spray scan.</summary>
        public static readonly string Z = "Z";

        /// <summary>Selected ion monitoring scan.</summary>
        public static readonly string SIM = "SIM";

        /// <summary>Selected reaction monitoring scan.</summary>
        public static readonly string SRM = "SRM";

        /// <summary>Constant neutral loss monitoring scan.</summary>
        public static readonly string CRM = "CRM";

        /// <summary>SRM in first quadrapole.</summary>
        public static readonly string Q1MS = "Q1MS";

        /// <summary>SRM in third quadrapole.</summary>
        public static readonly string Q3MS = "Q3MS";
    }
}
