using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Interfaces
{
    /// <summary>
    /// 事件类型的枚举。
    /// </summary>
    public enum eEventType
    {
        /// <summary>
        /// Subscribers match on both type and name, so the type used to publish must equal the one
        /// subscribed.
        /// </summary>
        DataCreated,
        DataChanged,
        DataDeleted,
        DataDirty,
        Custom,
    }

    /// <summary>
    /// 组件间的通信接口类。
    /// </summary>
    public interface IEventManager
    {
        /// <summary>
        /// 在进程中发布消息。
        /// </summary>
        /// <param name="sender">消息的发送者。</param>
        /// <param name="type">消息的类型。</param>
        /// <param name="name">消息的昵称。</param>
        /// <param name="data">消息附带的数据。</param>
        void PublishEvent(object sender, eEventType type, string name, object data);

        /// <summary>
        /// 监听指定类型、指定名称的消息。
        /// </summary>
        /// <param name="type">监听消息的类型。</param>
        /// <param name="name">监听消息的昵称。</param>
        /// <param name="eh">消息未来的响应函数。</param>
        void Subscribe(eEventType type, string name, DataEventHandler eh);

        /// <summary>
        /// 取消监听指定类型、昵称的消息。
        /// </summary>
        /// <param name="type">消息类型。</param>
        /// <param name="name">消息昵称。</param>
        /// <param name="eh">消息响应函数。</param>
        void Unsubscribe(eEventType type, string name, DataEventHandler eh);
    }
}
