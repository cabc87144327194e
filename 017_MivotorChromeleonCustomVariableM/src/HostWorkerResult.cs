using System.Linq;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Class that provides the adequate parameters back from the worker thread. It also handles exceptions.
    /// </summary>
    /// <typeparam name="T">The return type of the GetCustomFields() or SaveCustomFields() methods</typeparam>
    public class HostWorkerResult<T> where T : new()
    {
        /// <summary>
        /// The result from the worker thread.
        /// </summary>
        private T m_CustomFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostWorkerResult&lt;T&gt;"/> class.
        /// </summary>
        public HostWorkerResult()
        {
            // A fresh result counts as a success with no error text until SetError is called.
            Success = true;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Gets the CustomFields property.
        /// </summary>
        /// <value>CustomFields property containing the result from the worker thread.</value>
        public T CustomFields
        {
            get
            {
                // Lazily builds an empty T on first read, so callers never see null even after
                // SetError has reset the field; the new T() constraint makes this possible.
                if (m_CustomFields == null)
                {
                    m_CustomFields = new T();
                }

                return m_CustomFields;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the worker returned without errors.
        /// </summary>
        public bool Success
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the error Message.
        /// </summary>
        /// <value> The Error Message</value>
        public string ErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// Method used to set Error message if an error occured. This method clears the CustomFields.
        /// </summary>
        /// <param name="localizedError">The localized error.</param>
        public void SetError(string localizedError)
        {
            Success = false;
            // Drops any partial result; the next read of CustomFields hands back a new empty T
            // instead.
            m_CustomFields = default(T);
            ErrorMessage = localizedError;
        }
    }
}
