/*
 * Holds either an amount or an error message: the internal constructor marks success, while Failed
 * builds a result whose Amount is NaN and whose IsSuccess stays false.
 */
namespace Mivotor.Chromeleon.Evaluation.Calibration.StandardMethods
{
    /// <summary>
    /// The amount a calibration gives for peaks, or why it gives none.
    /// </summary>
    public class AmountResult
    {
        internal AmountResult(double amount)
        {
            Amount = amount;
            IsSuccess = true;
        }

        private AmountResult(string errorMessage)
        {
            // NaN lets callers that read only Amount, such as the single-peak GetAmount, still see
            // the failure.
            Amount = double.NaN;
            ErrorMessage = errorMessage;
        }

        public bool IsSuccess { get; private set; }

        public string ErrorMessage { get; private set; }

        public double Amount { get; private set; }

        internal static AmountResult Failed(string errorMessage)
        {
            return new AmountResult(errorMessage);
        }
    }
}
