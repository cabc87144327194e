namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Holds the settings for a throttling configuration for a wcf service host.
    /// </summary>
    internal interface IWcfThrottleSetting
    {
        /// <summary>
        /// The InternalWcfHostName
        /// </summary>
        string WcfHostName { get; }        
        /// <summary>
        /// True for services that receive individual throttle configurations, 
        /// else false (mostly services that inherit the serviceThrottllingsettings
        /// configuration in desktop.exe.config)
        /// </summary>
        bool SupportsSeparateThrottlingSettings { get; }
   
        /// <summary>
        /// Gets the allowed maximum concurrent wcf sessions as configured in dekstop.exe.config (up to version 6.8).
        /// May not support to exceed 10 for some services.
        /// </summary>
        int MaxConcurrentSessionsConfigValue { get; }

        /// <summary>
        /// Param name for throttling concurrent sessions
        /// </summary>
        string ParamNameWcfThrottleMaxConcurrentSessions { get; }
        /// <summary>
        /// Param name for throttling concurrent calls
        /// </summary>
        string ParamNameWcfThrottleMaxConcurrentCalls { get; }
        /// <summary>
        /// Param name for throttling concurrent wcf instances
        /// </summary>
        string ParamNameWcfThrottleMaxConcurrentInstances { get; }       
    }
}
