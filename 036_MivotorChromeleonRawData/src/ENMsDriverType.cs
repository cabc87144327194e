namespace Mivotor.Chromeleon.RawData
{
	/// <summary>The driver identifier of the device type.</summary>
    public enum ENMsDriverType
    {
		/// <summary>Unknown driver.</summary>
		MS_DRV_UNKNOWN = 0,
		/// <summary>AQA driver.</summary>
		MS_DRV_AQA  = 1,
		/// <summary>SURVEYORMSQ Driver.</summary>
		MS_DRV_SURVEYORMSQ  = 2,
		/// <summary>MSQPLUS driver.</summary>
		MS_DRV_MSQPLUS  = 3,
        /// <summary>SIMULATIONMS driver.</summary>
        MS_DRV_SIMULATIONMS = 4,
    }
}
