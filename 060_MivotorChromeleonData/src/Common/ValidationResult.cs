namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// The outcome of a check of a value given for a data item (e.g. its name): whether it passed
    /// and, when not, why.
    /// </summary>
    public sealed class ValidationResult
    {
        public static readonly ValidationResult Success = new ValidationResult(true, string.Empty);

        private ValidationResult(bool successful, string message)
        {
            Successful = successful;
            Message = message;
        }

        public static ValidationResult Failed(string message)
        {
            return new ValidationResult(false, message);
        }

        public bool Successful { get; private set; }

        public string Message { get; private set; }
    }
}
