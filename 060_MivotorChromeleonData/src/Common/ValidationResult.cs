namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// The outcome of checking a value: successful, or the message that says what is wrong.
    /// </summary>
    public class ValidationResult
    {
        public static readonly ValidationResult Success = new ValidationResult(true, string.Empty);

        public ValidationResult(bool successful, string message)
        {
            Successful = successful;
            Message = message;
        }

        public bool Successful { get; private set; }

        public string Message { get; private set; }
    }
}
