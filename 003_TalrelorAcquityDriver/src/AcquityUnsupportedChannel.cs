using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;

namespace Talrelor.Acquity.Driver
{
	/// <summary>
	/// Stands in for channels the driver cannot process: it takes part in requests so data is
	/// fetched and dropped, and sends nothing to the DDK.
	/// </summary>
	internal class AcquityUnsupportedChannel : IAcquityChannel
    {
		#region Members

		private ChannelInfo m_ChannelInfo;
		private string m_Name;
		private readonly AcquityDriver m_Driver;

		#endregion Members

        #region Constructor

		internal AcquityUnsupportedChannel(AcquityDriver driver)
		{
			m_Driver = driver;			
		}

        #endregion Constructor

		#region IAcquityChannel Members

		public void CreateChannel(string channelName, IDevice parentDevice)
		{
			m_Name = channelName;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public void ActivateAndUpdateChannelId(ChannelInfo info)
		{
			m_ChannelInfo = info;

			if (m_Driver != null && info != null)
			{
			    m_Driver.DumpWithTime("Activate unsupported channel with name: {0}", info.ChannelId);
			}
		}

		public void UpdateChannelProperties(ChannelProperties propertyUpdate)
		{
			//nothing to update yet for that type of channel
		}

        /// <summary>
        /// adjust the channel header data in demo mode
        /// so appropriate header informations are displayed in the UI
        /// either from xml or if xml values specified as zero, from user defined values in the view
        /// Unsupported channel for data handling - ignore header data
        /// </summary>
        /// <param name="header">header data</param>
        public void UpdateChannelPropertiesByDemoHeaderData(DemoModeChannelHeader header)
        {
            //nothing to update yet for that type of channels
        }

		public AcquityRequest CreateGetChannelDataRequest()
		{
			// No request is made until the channel is activated with a non-empty channel id.
			if (m_ChannelInfo != null && !string.IsNullOrEmpty(m_ChannelInfo.ChannelId))
			{
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("Create data request for unsupported channel {0}", m_ChannelInfo.ChannelId);
                }                
				// Data is still requested so it is drained at sample end.
				return new AcquityRequest(Cmd.GetData, m_ChannelInfo.ChannelId, OnGetDataCallback, true);
			}
			return null;
		}

		public CmdResponse OnGetDataCallback(AcquityResponse response)
		{
		    if (m_Driver != null && m_ChannelInfo != null)
		    {
                m_Driver.DumpWithTime("Got data request for unsupported channel {0}", m_ChannelInfo.ChannelId);
		    }

			// Data is discarded; success is reported so request handling goes on normally.
			return new CmdResponse(Result.Success);
		}

		public virtual void UpdateChannelDetailedStatus(System.Xml.XmlNode detailedStatus)
		{
			//unsupported channels do not have detailed status			
		}

		public void SendNoMoreData()
		{
			// do nothing for unsupported channels
		}

	    /// <summary>
        /// Is the channel (Analog/UV/PDA) in demo mode is currently acquiring?
        /// Unsupported channel for data handling - ignore in demo mode
	    /// </summary>
	    public bool IsChannelAcquiringDemoMode
	    {
	        // Never acquiring, so demo mode never waits on this channel.
	        get { return false; }
	    }

        #endregion IAcquityChannel Members
    }
}
