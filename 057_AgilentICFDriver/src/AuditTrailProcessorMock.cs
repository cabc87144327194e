/*
 * Turns each audit-trail event into one line of text and writes it to the trace output. Nothing is
 * kept or returned. The id given to the constructor tags every line except the tube-information
 * line, so several instances can be told apart in one trace.
 */
using System.Linq;
using System.Linq.Expressions;

using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.DDK;

using System.Diagnostics;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    internal class AuditTrailProcessorMock : IAuditTrailProcessor
    {
        /// <summary>
        /// Set once by the constructor and read by the audit methods to label their output.
        /// </summary>
        string m_id;
        public AuditTrailProcessorMock(string id)
        {
            m_id = id;
        }
        #region IAuditTrailProcessor Members

        public void AuditGradientStart(RetentionTime time, AuditLevel auditLevel, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve)
        {
            // Placeholder indices differ from argument order, so a line reads level, time, id,
            // then property, start, end, unit and duration, as in "[level] time id Gradient Flow
            // from 0 to 5 unit in duration".
            string text = string.Format("[{1}] {0} {7} Gradient {2} from {4} to {5} {6} in {3}", time, auditLevel, propertyName, duration, start, end, unit, m_id);
            Trace.WriteLine(text);
        }

        public void AuditMessage(AuditLevel auditLevel, string messageText)
        {
            // The message text comes before the id here, and the line ends with a trailing space.
            string text = string.Format("[{1}] {0} {2} ", messageText, auditLevel, m_id);
            Trace.WriteLine(text);
        }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, int value)
        {
            // The int and string overloads share this layout, "[level] time id Log name: value".
            string text = string.Format("[{1}] {0} {4} Log {2}: {3}", time, auditLevel, propertyName, value, m_id); 
            Trace.WriteLine(text);
        }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, string value)
        {
            string text = string.Format("[{1}] {0} {4} Log {2}: {3}", time, auditLevel, propertyName, value, m_id);
            Trace.WriteLine(text);
         }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, double value, string unit, int digits)
        {
            // The unit follows the value, which uses default double formatting.
            string text = string.Format("[{1}] {0} {5} Log {2}: {3} {4}", time, auditLevel, propertyName, value, unit, m_id);
            Trace.WriteLine(text);
        }

        /// <summary>
        /// Write tube information to the trace output
        /// </summary>
        /// <param name="fractionID">Fraction ID</param>
        /// <param name="fractionPosition">Fraction position on rack</param>
        /// <param name="fractionVolume">Fraction actual volume</param>
        /// <param name="maximumVolume">Fraction maximum volume</param>
        /// <param name="fractionStartTime">Fraction collection start trigger time</param>
        /// <param name="fractionEndTime">Fraction collection end trigger time</param>
        /// <param name="fractionStartReason">Reason for starting fraction collection</param>
        /// <param name="fractionEndReason">Reason for ending fraction collection</param>
        /// <param name="peakDetectorInfos">Information about peak detector settings</param>
        public void WriteTubeInformation(int? fractionID, string fractionPosition, double? fractionVolume, double? maximumVolume, double? fractionStartTime, double? fractionEndTime,
                    FractionTriggerReason fractionStartReason, FractionTriggerReason fractionEndReason, PeakDetectorFractionInfo[] peakDetectorInfos)
        {
            // Null nullable arguments appear as empty text, so missing values leave consecutive
            // spaces rather than failing.
            string text = string.Format("Tube: {0} {1} {2} {3} {4} {5} {6} {7}", 
                fractionID, 
                fractionPosition,
                fractionVolume,
                maximumVolume,
                fractionStartTime,
                fractionEndTime,
                fractionStartReason,
                fractionEndReason);

            Trace.WriteLine(text);
        }

        #endregion

    }
}
