/*
 * Contract for heartbeat callbacks, whose implementers receive a TickerItem through OnTick.
 */
namespace Mirorel.Enterprise
{
    /// <summary>
    /// 心跳回调
    /// </summary>
    public interface ITickerCallback
    {
        void OnTick(TickerItem item);
    }
}
