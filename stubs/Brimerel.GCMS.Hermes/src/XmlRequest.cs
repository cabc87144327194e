// Stands in for the GC vendor library's XML requests (Brimerel.GCMS.Hermes.XmlRequest): a request to the GC is
// its type and the data contract XML of its data.
using System.Runtime.Serialization;
using System.Xml.Linq;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.XmlRequest
{
    public enum RequestType
    {
        STATUS_REQUEST,
        CONFIG_REQUEST,
        START_REQUEST,
        STOP_REQUEST,
        TCD_ZERO_REQUEST,
        GetDiagnostics,
        GetRunLog,
        GetLeakCheckParams,
        GetLeakCheckRunStatus,
        SendLeakCheckParams,
        StartLeakCheck,
        StopLeakCheck,
        GetStatus,
        GetColumnInfo,
        SetColumnInfo,
        SetMeasuredFlow,
        StartEval,
        StopEval,
        MAINT_STATUS_REQUEST,
        MAINT_SET_REQUEST,
        MAINT_CLEARRECORD_REQUEST,
        MAINT_ADDITEM_REQUEST,
        MAINT_DELETEITEM_REQUEST,
        MAINT_DELSERVICE_REQUEST,
        MAINT_STARTCOOL_REQUET,
        MAINT_STOPCOOL_REQUEST,
        MAINTENANCERECORD_GET_ECOOL_REQUEST
    }

    public static class HermesRequest
    {
        /// <summary>The request XML: &lt;Request Type="..."&gt; holding the data's contract XML, if any.</summary>
        public static string Create(RequestType type, object data)
        {
            var request = new XElement("Request", new XAttribute("Type", type));
            if (data != null)
            {
                request.Add(XElement.Parse(DataContractUtil.SerializeString(data)));
            }
            return request.ToString(SaveOptions.DisableFormatting);
        }
    }

    [DataContract]
    public class LeakCheckParamsData
    {
        public LeakCheckParamsData(InletLocation location, LeakCheckParams info)
        {
            Location = location;
            Info = info;
        }

        [DataMember] public InletLocation Location { get; private set; }
        [DataMember] public LeakCheckParams Info { get; private set; }
    }

    [DataContract]
    public class ColumnInfoData
    {
        public ColumnInfoData(InletLocation location, ColumnInfo info)
        {
            Location = location;
            Info = info;
        }

        [DataMember] public InletLocation Location { get; private set; }
        [DataMember] public ColumnInfo Info { get; private set; }
    }

    [DataContract]
    public class MeasuredFlowData
    {
        public MeasuredFlowData(InletLocation location, VolumeFlow flow)
        {
            Location = location;
            Flow = flow;
        }

        [DataMember] public InletLocation Location { get; private set; }
        [DataMember] public VolumeFlow Flow { get; private set; }
    }
}
