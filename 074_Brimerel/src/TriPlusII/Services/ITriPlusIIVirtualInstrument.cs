using System;
using System.Collections.Generic;
using System.ServiceModel;
using Ctc.Palplus.Integration.Driver;
using Brimerel.GCMS.Services;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// 虚拟仪器接口类，连Xcalibur建立连接.
    /// </summary>
    [ServiceContract(Namespace = "Brimerel.TriPlusII.Services")]
    public interface ITriPlusIIVirtualInstrument : IVirtualInstrument
    {
        #region Virtual Methods

        /// <summary>
        /// Downloads the method and scripts to the Xcalibur.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="methodParameters">The method parameters, if null will only contain fixed parameters.</param>
        /// <param name="methodScript">The method script.</param>
        /// <returns></returns>
        [OperationContract]
        bool DownloadMethod(
            string methodName, 
            IDictionary<string, DataValue> methodParameters, 
            string methodScript);

        /// <summary>
        /// Adds the method script to the script list for future download.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="methodScript">The method script.</param>
        [OperationContract]
        void AddMethodScript(string methodName, string methodScript);

        /// <summary>
        /// Validates the method.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="methodParameters">The parameters of the method.</param>
        /// <param name="methodScript">The method script.</param>
        /// <returns></returns>
        [OperationContract]
        string ValidateMethod2(
            string methodName,
            IDictionary<string, DataValue> methodParameters, 
            string methodScript);

        /// <summary>
        /// Validates the method for run.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string ValidateMethodForRun(string methodName,
            IDictionary<string, DataValue> methodParameters,
            string methodScript);

        /// <summary>
        /// 将指令发往设备。
        /// </summary>
        /// <param name="ID">命令ID。</param>
        /// <param name="parameters">命令参数。</param>
        /// <returns>成功或失败</returns>
        [OperationContract]
        bool DoCommand(int ID, MessageData parameters);

        /// <summary>
        /// 搅拌器开始或停止搅拌 
        /// </summary>
        /// <param name="OnOff"></param>
        /// <param name="agitatorStatus"></param>
        /// <param name="syringStatus"></param>
        /// <param name="ActuatorStatus"></param>
        /// <returns></returns>
        [OperationContract]
        bool SendOnOffCommand(int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus);

        /// <summary>
        /// 验证样品瓶。
        /// </summary>
        /// <param name="strVial"></param>
        /// <param name="strTrayName"></param>
        /// <param name="bAcquisition"></param>
        /// <returns></returns>
        [OperationContract]
        uint ValidateVial(String strVial, String strTrayName, Boolean bAcquisition);

        /// <summary>
        /// 获取所取的下一个瓶。
        /// </summary>
        /// <param name="strNextVial"></param>
        /// <param name="strCurrentVial"></param>
        /// <param name="strTrayName"></param>
        /// <returns></returns>
        [OperationContract]
        uint GetNextVial(ref string strNextVial, String strCurrentVial, String strTrayName);

        /// <summary>
        /// 读取方法脚本参数，用于刷新前端页面。
        /// </summary>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="cycleDefinitionSource">The cycle definition source.</param>
        /// <param name="cycleName">Name of the cycle.</param>
        /// <param name="methodDescription">The method description.</param>
        /// <returns></returns>
        [OperationContract]
        IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(string methodName, string cycleDefinitionSource,
                                                                     ref string cycleName, ref string methodDescription);

        /// <summary>
        /// 读取Xcalibur中保存的数据，用于刷新前端。
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="cycleDefinitionSource">The cycle definition source.</param>
        /// <param name="cycleName">Name of the cycle.</param>
        /// <param name="methodDescription">The method description.</param>
        /// <returns></returns>
        [OperationContract]
        byte[] ReadMethodEditorData(string methodName, string cycleDefinitionSource, ref string cycleName, ref string methodDescription);

        /// <summary>
        /// Returns the module list as a single string rather than a collection.
        /// </summary>
        [OperationContract]
        string GetModules();

        /// <summary>
        /// 查询可用否。
        /// </summary>
        /// <param name="strAddress"></param>
        /// <param name="port"></param>
        /// <param name="gcName"></param>
        /// <returns></returns>
        [OperationContract]
        bool CheckAvailability(string strAddress, int port, string gcName);

        /// <summary>
        /// 是否已经被连接。
        /// 
        /// </summary>
        /// <param name="strAddress"></param>
        /// <param name="port"></param>
        /// <param name="gcName"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsSameModelConnected(string strAddress, int port, string gcName);

        /// <summary>
        /// IsConnected and IsLogicalConnected are separate queries, so a true from one does not
        /// imply the other.
        /// </summary>
        [OperationContract]
        bool IsConnected();

        [OperationContract]
        bool IsLogicalConnected();

        /// <summary>
        /// 在run中注射。
        /// 
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool Inject(ref bool lockError);

        /// <summary>
        /// The status monitor flag is a settable state, read and written through the pair below.
        /// </summary>
        [OperationContract]
        bool IsStatusMonitorConnected();

        [OperationContract]
        void SetStatusMonitorConnected(bool value);

        [OperationContract]
        bool IsVirtualTerminalConnected();

        /// <summary>
        /// Unlike SetStatusMonitorConnected, this setter returns a bool result.
        /// </summary>
        [OperationContract]
        bool SetVirtualTerminalConnected(bool value);

        /// <summary>
        /// LockOperation, UnlockOperation and CheckLockOperation work as a set; each lock should be
        /// matched by an unlock.
        /// </summary>
        [OperationContract]
        bool LockOperation();

        [OperationContract]
        bool UnlockOperation();

        [OperationContract]
        bool CheckLockOperation();

        /// <summary>
        /// Configurations travel as serialized byte arrays; both sides must agree on the format.
        /// </summary>
        [OperationContract]
        byte[] GetClientConfiguration();

        [OperationContract]
        byte[] GetSyringeConfiguration();

        /// <summary>
        /// The user name is passed with the configuration, alongside the data being changed.
        /// </summary>
        [OperationContract]
        void SetSyringeConfiguration(byte[] value, string userName);

        [OperationContract]
        byte[] GetModuleConfiguration();

        [OperationContract]
        void SetModuleConfiguration(byte[] value);
        
        /// <summary>
        /// XML-string variant of the byte array accessors above.
        /// </summary>
        [OperationContract]
        string GetModuleConfiguration2();

        [OperationContract]
        void SetModuleConfiguration2(string xmlString);

        [OperationContract]
        IEnumerable<string> GetMethodNames();

        /// <summary>
        /// Vials are given by number from firstVial to lastVial, and repeated repetition times.
        /// </summary>
        [OperationContract]
        bool StartRunWithVials(int firstVial, int lastVial, int repetition);

        /// <summary>
        /// Vials are passed as strings here, unlike StartRunWithVials; isGetResult selects whether
        /// results are collected.
        /// </summary>
        [OperationContract]
        bool StartOfflineRun(string methodName, IDictionary<string, DataValue> methodParameters, IDictionary<string, DataValue> sampleParameters, string methodScript, string[] vials, bool isGetResult, int repetition);

        /// <summary>
        /// Error text and results come back through the ref parameters.
        /// </summary>
        [OperationContract]
        bool RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults);

        [OperationContract]
        bool IsBarcodeAvailable();

        [OperationContract]
        bool IsBarcodeDisable();

        [OperationContract]
        bool IsOverlappedMethod(string methodName);

        [OperationContract]
        bool IsRunningXcaliburSequence();

        [OperationContract]
        bool IsHasSampleIndexParameter(string scriptName, string methodScript);

        [OperationContract]
        bool StartReadBarcode(string scriptName);

        /// <summary>
        /// Two overloads by vial: GetBarcode takes a string and GetBarcode2 an int.
        /// </summary>
        [OperationContract]
        bool GetBarcode(string vial, ref SampleResultInfo barcode);

        [OperationContract]
        bool GetBarcode2(int vial, ref SampleResultInfo barcode);

        /// <summary>
        /// Fills vialList for the given range; the list is passed by ref and may be replaced.
        /// </summary>
        [OperationContract]
        bool GetVialStrings(int firstVial, int lastVial, ref List<string> vialList);

        [OperationContract]
        void SetConfiguration(TriPlusIIConfigurationData value);

        [OperationContract]
        void SetIsAutoConnect(bool value);

        /// <summary>
        /// The caller supplies the candidate local addresses to choose from.
        /// </summary>
        [OperationContract]
        string GetRouterServiceAddress(List<System.Net.IPAddress> ipAddressList);

        [OperationContract]
        TriPlusIIStatusData GetInstStatus();

        /// <summary>
        /// Returns VirInstStatus2, whose numbers differ from VirInstStatus; do not cast between
        /// them.
        /// </summary>
        [OperationContract]
        VirInstStatus2 GetStatus2();

        [OperationContract]
        IEnumerable<string> GetTrayContainerNames();

        [OperationContract]
        IEnumerable<IModule> GetTraysForContainerName(string trayContainerName);

        [OperationContract]
        IModule GetAgitatorModule();

        /// <summary>
        /// Both bounds are returned through the ref parameters.
        /// </summary>
        [OperationContract]
        void GetMinMaxVial(ref int min, ref int max);

        /// <summary>
        /// Monitors are keyed by name and type; removal needs the same pair.
        /// </summary>
        [OperationContract]
        void AddClientMonitor(string name, eMonitorType type);

        [OperationContract]
        void RemoveClientMonitor(string name, eMonitorType type);

        /// <summary>
        /// Keeps the named client monitor marked as alive.
        /// </summary>
        [OperationContract]
        void SetClientAlive(string name);

        /// <summary>
        /// Like PrepareForRun but takes a SequenceInfo instead of a sequence file name.
        /// </summary>
        [OperationContract]
        bool PrepareForRun2(String rawFileName, String methodFileName,
             SequenceInfo sequenceInfo, int sampleRow, StartMode startMode, String vial,
             double injectionVolume, RunFlags flags);

        /// <summary>
        /// PrepareForRun3会计算样品瓶子数，与PrepareForRun2比较：1.字符串参数少；2.计算了样品瓶子数
        /// </summary>
        /// <param name="methodDataInfo">粗略地理解为方法的序列号数据</param>
        /// <param name="sequenceInfo">数据与方法文件的序列化信息</param>
        /// <param name="sampleRow">方法的行号</param>
        /// <param name="vial">进样口</param>
        /// <param name="injectionVolume">进样体体积</param>
        /// <param name="resetSequence">是否重置进样序列（根据Xcalibur判断）</param>
        /// <param name="overlappedSamples">有几个样品瓶子</param>
        /// <param name="doInject">进样一次True，多次False</param>
        /// <returns>返回进样口（多次返回进样口1，其他的都是进样口）</returns>
        [OperationContract]
        string PrepareForRun3(byte[] methodDataInfo,
            SequenceInfo sequenceInfo , 
            int sampleRow, 
            string vial,
            double injectionVolume,
            bool resetSequence,
            ref int overlappedSamples,
            bool doInject);

        /// <summary>
        /// Returns a volume in the same double form used by the PrepareForRun calls.
        /// </summary>
        [OperationContract]
        double GetInjectionVolume();


        #endregion

        #region Virtual Properities
        #endregion

        #region Events

        /// <summary>
        /// Events cannot be delivered over a WCF contract; only in-process callers can subscribe.
        /// </summary>
        event DataEventHandler SampleInjected;
        event DataEventHandler SyringeExchanged;

        #endregion
    }
}
