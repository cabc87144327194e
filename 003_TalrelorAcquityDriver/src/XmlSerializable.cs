/*
 * Defines the XML-serializable shapes of the demo file's channel header list: a wrapper holding
 * the list, and a value type that describes one channel by id, display name, data type, sampling
 * rate, StartWl and EndWl, units, mode, resolution and whether it is 3D.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Talrelor.Acquity.Driver
{
    #region ChannelHeaderList for serialization
    public class ChannelHeaderList
    {
        /// <summary>
        /// Under XmlSerializer, elements without a matching member are collected here instead of
        /// being lost, and unmatched attributes are collected in XAttributes below.
        /// </summary>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] XElements;
        
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] XAttributes;
        
        public System.Collections.Generic.List<DemoModeChannelHeader> ChannelHeaders
        {
            get;
            set;
        }
    }
    #endregion

    #region Class for DemoModeHeader data
    /// <summary>
    /// A value type: List.Contains compares all fields, and a copy taken from a list is independent
    /// of the stored entry.
    /// </summary>
    public struct DemoModeChannelHeader
    {
        #region private members
        private string m_ChannelId;
        private string m_DisplayName;
        private string m_DataType;
        private double m_SamplingRate; 
        private double m_StartWl;
        private double m_EndWl;
        private string m_YUnit;
        private string m_DataMode;
        private double m_Resolution;
        private bool m_Is3DChannel;
        #endregion
        #region public members
        public string ChannelId
        {
            get { return m_ChannelId; }
            set { m_ChannelId = value; }
        }
        public string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName= value; }
        }
        public string DataType
        {
            get { return m_DataType; }
            set { m_DataType= value; }
        }
        /// <summary>
        /// RegisterChannel turns this into a read interval of 1000 / SamplingRate ms; a channel
        /// with a zero or negative rate is not registered for playback.
        /// </summary>
        public double SamplingRate
        {
            get { return m_SamplingRate; }
            set { m_SamplingRate= value; }
        }
        public double StartWl
        {
            get { return m_StartWl; }
            set { m_StartWl= value; }
        }
        public double EndWl
        {
            get { return m_EndWl; }
            set { m_EndWl= value; }
        }
        public string YUnit
        {
            get { return m_YUnit; }
            set { m_YUnit= value; }
        }
        public string DataMode
        {
            get { return m_DataMode; }
            set { m_DataMode= value; }
        }
        public double Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution= value; }
        }
        /// <summary>
        /// Marks channels whose header record carries a points-per-spectrum count and whose data
        /// points are whole spectra.
        /// </summary>
        public bool Is3DChannel
        {
            get { return m_Is3DChannel; }
            set { m_Is3DChannel= value; }
        }
        #endregion
    }
    #endregion
}
