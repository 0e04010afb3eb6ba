/*
 * A contract for a handler that processes one event type.
 */
namespace Com.Common
{
    public interface IEventHandler<TEvent> where TEvent : IEvent
    {
        void Handle(TEvent evt);
    }
}
