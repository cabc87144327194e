using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Services;

namespace Brimerel.TriPlusII.ServiceServer
{
    /// <summary>
    /// Manages the plug-in's service hosts: which transports to open, the environment received from
    /// the GC, and the instance exposed to it.
    /// </summary>
    public interface IServiceHostManager
    {
        /// <summary>
        /// 启动所有注册服务，不启动不确定因素比较大，没有对应ini文件的插件对应的的服务。
        /// 注意，对应的ini文件必须有Installed=Yes这条配置。
        /// </summary>
        /// <returns></returns>
        bool StartServices();

        /// <summary>
        /// 停止服务
        /// </summary>
        void StopServices();

        /// <summary>
        /// 是否启动NetService
        /// </summary>
        /// <param name="value"></param>
        void SetIsUseNetService(bool value);

        /// <summary>
        /// 是否启动TcpService
        /// </summary>
        /// <param name="value"></param>
        void SetIsUseTcpService(bool value);

        /// <summary>
        /// 因为TriPlusII是作为GC的插件的类型启动的，GC的执行过程可以控制这个插件，
        /// 所以最好能让GC传递过来一个主机的服务域名，这样好去一搬运主机的机器的名称，
        /// 工作人员或者开发人员不用总是去运行体下面手动修改域名，应该给GC传递一个AppEnvironment，
        /// 记录GC运行的环境例如：机器名、会话ID、等。
        /// </summary>
        /// <param name="value"></param>
        void SetAppEnvironment(AppEnvironment value);

        /// <summary>
        /// 得到给GC提供的服务对象。
        /// </summary>
        /// <returns></returns>
        ITriPlusIIVirtualInstrument GetTriPlusIIVirtualInstrument();
    }
}
