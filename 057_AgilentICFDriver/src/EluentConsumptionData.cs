namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Holds one set of calculated eluent consumption data for run and post run flow rates.
    /// </summary>
    internal class EluentConsumptionData
    {
        public string DeviceID;
        public string Percentage;
        /// <summary>
        /// Null when that consumption could not be calculated; the flow unit fields belong to the
        /// values next to them.
        /// </summary>
        public double? DuringRun;
        public string FlowUnitDuringRun;
        public double? AfterRun;
        public string FlowUnitAfterRun;

        public EluentConsumptionData(string deviceID, string percentage)
        {
            DeviceID = deviceID;
            Percentage = percentage;
        }
    }
}
