namespace Talrelor.Acquity.Driver
{
	/// <summary>
	/// Class to group a command response together with the request object
	/// containing the callback function to be called.
	/// </summary>
	internal class AcquityResponse
	{
		#region Members

		private readonly CmdResponse m_Response;
		private readonly AcquityRequest m_Request;

		#endregion Members

		#region Constructor

		internal AcquityResponse(CmdResponse res, AcquityRequest req)
		{
			m_Response = res;
			m_Request = req;
		}

		#endregion Constructor

		#region Properties

		internal CmdResponse Response
		{
			get { return m_Response; }
		}

		internal AcquityCallBack Callback
		{
			get
			{
				if (m_Request == null)
				{
					return null;
				}
				return m_Request.CallBack;
			}
		}

		internal AcquityRequest Request
		{
			get { return m_Request; }
		}

		/// <summary>
		/// Throws if the response is null; only successful responses are processed.
		/// </summary>
		internal bool NeedToProcess
		{
			get { return m_Response.Success; }
		}

		#endregion Properties
	}
}
