using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using log4net;

namespace Mivotor.Chromeleon.Common
{
	/// <summary>
	/// Transports a list of command line parameters which are used as launch arguments for the application
	/// ChromeleonUMC.
	/// </summary>
	public class ApplicationLaunchArguments
	{
		private const string KeyValueArgFormat = "{0}{1}{2}";

		/// <summary>
		/// This key is reserved for passing the logon user file. AddParameter rejects it, and Parse
		/// routes it to ReadFile instead of the parameter list.
		/// </summary>
		internal static readonly string UserFileKey = "--userfile";

		internal static readonly char Separator = '=';

		private readonly IDictionary<string, string> m_Parameters;

        private LogonUserData m_LogonUserData;

        private bool m_AddLogonParameter;


	    private IPersistUserData m_PersistUserData;

	    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ApplicationLaunchArguments));

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLaunchArguments"/> class
        /// using encrypted user data files.
        /// </summary>
        public ApplicationLaunchArguments()
        {
            m_AddLogonParameter = false;
            m_Parameters = new Dictionary<string, string>();
            m_PersistUserData = new PersistEcryptedUserData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLaunchArguments"/> class.
        /// </summary>
        /// <param name="persistUserData">Persists the logon user data.</param>
        public ApplicationLaunchArguments(IPersistUserData persistUserData)
        {
            if (persistUserData == null)
            {
                throw new ArgumentNullException(nameof(persistUserData));
            }
            m_AddLogonParameter = false;
            m_Parameters = new Dictionary<string, string>();
            m_PersistUserData = persistUserData;
        }

	    /// <summary>
	    /// gets the <see cref="LogonUserData"/> from the data set
	    /// </summary>
	    public LogonUserData LogonUserData
	    {
            get
	        {
	            return m_LogonUserData;
	        }
            private set
            {
                m_LogonUserData = value;
            }
	    }

        /// <summary>
        /// By calling this method the application will add the current user on the next launch.
        /// </summary>
        /// <since>6.80 SR7</since>
        public void AddLogonData()
        {
            m_AddLogonParameter = true;
        }


		/// <summary>
		/// Adds a generic parameter.
		/// </summary>
		/// <param name="key">Key of the parameter.</param>
		/// <param name="value">Value of the parameter.</param>
		public void AddParameter(string key, string value)
		{
			// Values containing spaces or empty values would break the space-separated "key=value"
			// form that ToString builds and Parse reads back.
			if (String.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
			{
				throw new ArgumentException("Empty or null values are not allowed.");
			}
            if(key.Any(c => char.IsWhiteSpace(c)) || value.Any(c => char.IsWhiteSpace(c)))
			{
				throw new ArgumentException("key or value must not contain whitespace characters");
			}
			if (key.Equals(UserFileKey, System.StringComparison.CurrentCultureIgnoreCase))
			{
				throw new ArgumentException("Key must not be reserved value");
			}
			// Dictionary.Add throws on a duplicate key, so each key can be added only once.
			m_Parameters.Add(key, value);
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> Parameters
		{
			get
			{
				return m_Parameters;
			}
		}

		/// <summary>
		/// Tries to get the given parameter if it is present.
		/// </summary>
		/// <param name="key">Key of the requested value.</param>
		/// <param name="value">The value if present.</param>
		/// <returns>Returns whether the parameter matching the given key is present.</returns>
		public bool TryGetParameterValue(string key, out string value)
		{
			return m_Parameters.TryGetValue(key, out value);
		}

		/// <summary>
		/// Converts this instance into a string which is convenient for creating a process.
		/// </summary>
		/// <returns>A converted string version of this instance.</returns>
		public override string ToString()
		{
			var rval = new StringBuilder();
            // only add user file here if user mode is enabled and a user is logged in
            if (m_AddLogonParameter && LogonData.IsUserModeEnabled && LogonData.IsLoggedOn)
			{
			    try
			    {
			        var userfile = m_PersistUserData.CreateFile(LogonData.LogonUserData);
			        if (userfile != null)
			        {
			            // The file path is escaped, so spaces and '=' cannot split or change the
			            // argument. Parse unescapes it again.
			            var uriuserfile = Uri.EscapeDataString(userfile);
			            rval.AppendFormat(ApplicationLaunchArguments.KeyValueArgFormat, ApplicationLaunchArguments.UserFileKey,
			                ApplicationLaunchArguments.Separator, uriuserfile);
			        }
			    }
			    catch (Exception ex)
			    {
			        // A failure to create the user file only drops that argument, and the other
			        // parameters are still built.
			        s_Logger.Error("Error while creating user file", ex);
			    }
			}
            // add all the other parameters
			foreach (var parameter in m_Parameters)
			{
				// The separating space goes only between arguments, so the string has neither a
				// leading nor a trailing blank.
				if (rval.Length != 0)
				{
					rval.Append(' ');
				}
				rval.AppendFormat(KeyValueArgFormat, parameter.Key, Separator, parameter.Value);
			}
			return rval.ToString();
		}

        /// <summary>
        /// Parses the specified <paramref name="args"/>.
        /// </summary>
        /// <param name="args">The arguments to parse.</param>
        /// <returns>This instance.</returns>
        /// <exception cref="System.ArgumentException">Was thrown in case of an invalid key.</exception>
        public ApplicationLaunchArguments Parse(string[] args)
        {
            // Earlier state is cleared so that Parse reflects only the given args.
            LogonUserData = null;
            m_Parameters.Clear();
            try
            {
                // Arguments that are not "key=value" are skipped quietly. Invalid keys or
                // duplicates throw inside the loop.
                foreach (var arg in args)
                {
                    var parameter = TryParseParameter(arg);
                    if (parameter != null)
                    {
                        if (parameter.Value.Key.Equals(UserFileKey, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var uri = Uri.UnescapeDataString(parameter.Value.Value);
                            LogonUserData = m_PersistUserData.ReadFile(uri, true);
                        }
                        else
                        {
                            AddParameter(parameter.Value.Key, parameter.Value.Value);
                        }
                    }
                }
                return this;
            }
            catch (Exception ex)
            {
                // Any failure is logged and makes Parse return null rather than throw, so callers
                // must check the result for null.
                s_Logger.Error("Failed to read arguments", ex);
                return null;
            }
        }
        /// <summary>
        /// Tries to parse the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Null if parameter was not well-formatted key=value pair, otherwise defined key/value pair as KeyValuePair object.</returns>
        private static KeyValuePair<string, string>? TryParseParameter(string parameter)
        {
            if (parameter == null)
            {
                return null;
            }
            var index = parameter.IndexOf(Separator);
            // A usable pair needs a key of at least one character before the first '=' and at
            // least one character after it. "=x", "k=" and "k" all give null, while "k=v=w" gives
            // the key "k" and the value "v=w".
            if (index < 1 || index > parameter.Length - 2)
            {
                return null;
            }
            var key = parameter.Substring(0, index);
            var value = parameter.Substring(index + 1);
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
