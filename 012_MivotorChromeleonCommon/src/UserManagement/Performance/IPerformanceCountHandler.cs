namespace Mivotor.Chromeleon.Common.UserManagement.Performance
{
    /// <summary>
    /// Interface for Performance Count Observer
    /// </summary> 
    public interface IPerformanceCountHandler
    {
        /// <summary>
        /// Increases the number of calls to a certain performance value
        /// </summary>
        /// <param name="value">the key to count</param>
        void Count(PerformanceValue value);        
    }
}
