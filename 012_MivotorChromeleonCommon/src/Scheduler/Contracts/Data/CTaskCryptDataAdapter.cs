/*
 * Exposes one process-wide CTaskCrypt, built once from a fixed key string. Values encrypted
 * through it by one caller can therefore be decrypted by any other.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// keep these for compatibility. In theory, any other service can use this class.
    /// </summary>
    public class CTaskCryptDataAdapter
    {
        private static readonly string s_TaskKey = "TASK_CRYPT_KEY_PLACEHOLDER";

        private static readonly CTaskCrypt s_CryptoProvider = new CTaskCrypt(s_TaskKey);

        public static CTaskCrypt CryptoProvider
        {
            get { return s_CryptoProvider; }
        }
    }
}
