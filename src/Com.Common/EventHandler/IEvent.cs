namespace Com.Common
{
    /// <summary>
    /// 事件标记接口
    /// </summary>
    public interface IEvent
    {
    }
}
