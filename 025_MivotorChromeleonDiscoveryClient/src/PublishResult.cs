/*
 * Carries whether a publish succeeded plus a message; ToString prefixes the message with "Success:
 * " or "Fail: ".
 */
namespace Mivotor.Chromeleon.Discovery.Client
{
    public class PublishResult
    {
        public PublishResult()
        {
        }

        public bool Success { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return (this.Success ? "Success: " : "Fail: ") + this.Message;
        }
    }
}
