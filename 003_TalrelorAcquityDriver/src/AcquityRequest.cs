namespace Talrelor.Acquity.Driver
{
	/// <summary>
	/// Class to group a command request together with a possible callback function
	/// to be called after the response for the command was received.
	/// </summary>
	internal class AcquityRequest
	{
		#region Members

		private readonly Cmd m_RequestedCommand;
		private readonly AcquityCallBack m_CallBack;
		private readonly string[] m_Parameters;
		private readonly bool m_MustBeExecutedBySampleEnd;

		#endregion Members

		#region Constructor

        /// <summary>
		/// Constructor to create the combined callback.
		/// </summary>
		/// <param name="command">Requested command</param>
		/// <param name="callBack">Callback function to call after response receiption</param>
		/// <param name="mustBeExecutedBySampleEnd">Mustbeexecuted by sample end.</param>
		internal AcquityRequest(Cmd command,AcquityCallBack callBack, bool mustBeExecutedBySampleEnd)
            : this(command,mustBeExecutedBySampleEnd)
		{
            // Parameters stay null unless set by one of the constructors taking them.
            m_CallBack = callBack;
		}

		internal AcquityRequest(Cmd command, bool mustBeExecutedBySampleEnd)
		{
			m_RequestedCommand = command;
            m_MustBeExecutedBySampleEnd = mustBeExecutedBySampleEnd;
		}

		internal AcquityRequest(Cmd command, string parameter, AcquityCallBack callBack, bool mustBeExecutedBySampleEnd)
            : this(command, callBack, mustBeExecutedBySampleEnd)
		{
			// A single parameter is wrapped in a one-element array.
			m_Parameters = new[] { parameter };
		}

		internal AcquityRequest(Cmd command, string[] parameters, AcquityCallBack callBack, bool mustBeExecutedBySampleEnd)
            : this(command, callBack, mustBeExecutedBySampleEnd)
		{
			m_Parameters = parameters;
		}

		#endregion Constructor

		#region Properties

		internal AcquityCallBack CallBack
		{
			get
			{
				return m_CallBack;
			}
		}

		public Cmd RequestedCommand
		{
			get
			{
				return m_RequestedCommand;
			}
		}

		internal string[] Parameters
		{
			get
			{
				return m_Parameters;
			}
		}

		internal bool MustBeExecutedBySampleEnd
		{
			get
			{
				return m_MustBeExecutedBySampleEnd;
			}
		}

		#endregion Properties
	}
}
