namespace Brimerel.TriPlusII.Definitions
{
    /// <summary>
    /// 数据事件参数。
    /// </summary>
    /// <param name="sender">消息发送者对象。</param>
    /// <param name="args">传递的数据。</param>
    public delegate void DataEventHandler(object sender, DataEventArgs args);

}
