using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Talrelor.Acquity.Driver
{
	/// <summary>
	/// Result of a command sent to the instrument software, plus an error message or a returned
	/// value; can be built from and turned into the text exchanged with it.
	/// </summary>
	public class CmdResponse
	{
		#region Members

        /// <summary>
        /// This start string used to find the <see cref="Result"/> in a <c>Result</c> response string.
        /// </summary>
	    private const string ResultString = "Result:";
        /// <summary>
        /// This start string used to find the <see cref="m_ErrMessage"/> in a <c>Result</c> response string.
        /// </summary>
	    private const string Message = "Message:";

        /// <summary>
        /// saves the regular expression used for analyizing the cmd response string. <see cref="CmdResponse(string)"/> 
        /// constructor.
        /// </summary>
		private readonly Regex m_StringToCmdResponseAnalyzer;
		private readonly string m_ErrMessage;
		private readonly Result m_Result;
        /// <summary>
        /// Typed object - prevent reflection.
        /// </summary>
	    private readonly object[] m_Values;
		
		#endregion Members

		#region Con-/ Destructors

		public CmdResponse(Result result)
		{
			m_Result = result;
			m_ErrMessage = string.Empty;
            m_StringToCmdResponseAnalyzer = new Regex(
                string.Format(CultureInfo.InvariantCulture,
                              @"({0})(\s*)(?<ResultEnum>({1})|({2})|({3}))(#)(?<MessageIdent>{4}\s*)(.|\t|\n|\r|\f|\e)*",
                              ResultString,
                              Talrelor.Acquity.Driver.Result.Success,
                              Talrelor.Acquity.Driver.Result.Failed,
                              Talrelor.Acquity.Driver.Result.FailedErrorHandled,
                              Message),
                              RegexOptions.CultureInvariant);
            m_Values = null;
		}

		/// <summary>
		/// The base constructor sets the result first; the error text is then replaced.
		/// </summary>
		public CmdResponse(Result result, string errMsg) : this(result)
		{
		    m_ErrMessage = errMsg;
			m_Result = result;
			// As in CmdResponse(string): a successful response keeps the text as its single value.
			m_Values = result == Talrelor.Acquity.Driver.Result.Success ? new object[] { errMsg } : null;
		}

	    /// <summary>
	    /// Specific acquity cmd response command - only type object is supported as field value option.
	    /// This constructor should very rarely used for explicit sending out the specified value of the value.
        /// Prefer use the strongly typed <see cref="CmdResponse"/> class instead.
	    /// </summary>
	    /// <param name="reslut"><see cref="Result"/> with success</param>
	    /// <param name="values">type object to return</param>
	    public CmdResponse(Result reslut, params object[] values) : this (reslut, string.Empty)
	    {
	        m_Values = values;
	    }

		/// <summary>
		/// Creates a string from the CmdResponse for sending over the inter-process boundary.
		/// </summary>
		/// <returns>The created string</returns>
		public string ToStringForSendRecieve()
        {
            if (Success)
            {
                // On success the message part holds the first string value, empty when no string
                // value is set.
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}#{2} {3}",
                                                           ResultString,
                                                           Talrelor.Acquity.Driver.Result.Success,
                                                           Message,
                                                            GetValueOfTypeFromObjectArr<string>());                
            }
            // Every result other than Success is written as Failed, so FailedErrorHandled does not
            // survive a round trip.
            return string.Format(CultureInfo.InvariantCulture,
                                 "{0} {1}#{2} {3}",
                                 ResultString,
                                 Talrelor.Acquity.Driver.Result.Failed,
                                 Message,
                                 ErrMessage);
		}


		/// <summary>
		/// Creates an instance of the CmdResponse class from the submitted string.
		/// </summary>
		/// <param name="s">Message string</param>
		public CmdResponse(string s):this(Talrelor.Acquity.Driver.Result.Failed)
		{
            if (string.IsNullOrEmpty(s))
            {
                m_ErrMessage = string.Empty;
            }
            else
            {
                m_ErrMessage = s;
            }

            var match = m_StringToCmdResponseAnalyzer.Match(m_ErrMessage);
			if (!match.Success)
			{
				m_ErrMessage = string.Empty;
			}
            var resultEnumGroupNumber = m_StringToCmdResponseAnalyzer.GroupNumberFromName("ResultEnum");
            var messageGroupNUmber = m_StringToCmdResponseAnalyzer.GroupNumberFromName("MessageIdent");
            // Group count is fixed by the pattern, so this runs even without a match; an unmatched
            // group has an empty value, which is not a defined Result and gives Failed.
            if (match.Groups.Count > resultEnumGroupNumber)
			{
                var enumStr = match.Groups[resultEnumGroupNumber].Value;
                if (Enum.IsDefined(typeof(Result), enumStr))
				{
                    m_Result = (Result)Enum.Parse(typeof(Result), enumStr);
				}
				else
				{
					m_Result = Talrelor.Acquity.Driver.Result.Failed;
					m_ErrMessage = string.Empty;
				}
			}
            if (match.Success && match.Groups.Count > messageGroupNUmber)
			{
                // Starts at the last character of the MessageIdent group and trims, so trailing
                // whitespace after "Message:" is removed and a value follows; the text is taken
                // from the original string.
                var msgString = s.Substring(match.Groups[messageGroupNUmber].Index + match.Groups[messageGroupNUmber].Length - 1).Trim();
                // A failed response keeps the text as error message; a successful one keeps it as
                // the single value.
                if (m_Result != Talrelor.Acquity.Driver.Result.Success)                
                {
                    m_ErrMessage = msgString;    
                    return;
                }
                m_Values = new object[]{ msgString};
			}
		}

	    /// <summary>
	    /// Returns the first typed value within the value list of this <see cref="CmdResponse"/> object
	    /// if <see cref="Success"/> is true.
	    /// This method is preferable compared to the <see cref="Values"/> access property,
	    /// if it necessary to access the typed information. (no reflection needed)
	    /// </summary>
	    /// <typeparam name="T">Type to cast (class!)</typeparam>
	    /// <returns><c>null</c>(default) or object within the value list.</returns>
	    public T GetValueOfTypeFromObjectArr<T>() where T : class
        {
            if (m_Values == null || m_Values.Length == 0)
            {
                return default(T);
            }
            // Only the first value is examined; another type gives null.
            if (m_Values[0] is T)
            {
                return m_Values[0] as T;
            }            
            return default(T);
        }
		#endregion Con-/ Destructors

		#region Public Properties

		public string ErrMessage
		{
			get { return m_ErrMessage; }
		}

        /// <summary>
        /// Answers, if the command was successfully handled by Acquity OM. 
        /// </summary>
        /// <remarks>
        /// Caution: This parameter represents the response of Acquity OM, not of this driver Class Lib!!
        /// </remarks>
        /// <seealso cref="Result"/>
		public Result Result
		{
			get
			{
				return m_Result;
			}
		}

        /// <summary>
        /// Answers, if the response is successful.
        /// </summary>
		public bool Success
		{
			get
			{
                return m_Result == Talrelor.Acquity.Driver.Result.Success;
			} 
		}

        /// <summary>
        /// Answers if the response is not successful.
        /// </summary>
		public bool Failed
		{
			get
			{
				return !Success;
			}
		}

	    /// <summary>
	    /// Returns the value list associated with the communication.
	    /// If calls directly the property within the driver - Use the strong typed <see cref="GetValueOfTypeFromObjectArr"/>
	    /// function instead.
	    /// The different types with INT or Bool should only in exception cases try to send.
	    /// </summary>
	    public object[] Values
	    {
	        get { return m_Values; }
	    }

	    #endregion Public Properties
    }
}
