/*
 * Keeps a process-wide map from event type to handler objects and dispatches published events to
 * them. Handlers come either from scanning an assembly file for IEventHandler<> implementations or
 * from Subscribe; both lock on sync and keep at most one handler per concrete class per event
 * type. Publish snapshots the list under that lock and runs each handler outside it, inline or on
 * a task when its class carries HandlesAsynchronouslyAttribute.
 */
namespace Com.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// 消息总线
    /// </summary>
    public class EventBus
    {
        private static EventBus eventBus = new EventBus();//定义总线对象

        /// <summary>
        /// Handler lists are typed as object; Publish casts each one back to
        /// IEventHandler&lt;TEvent&gt;.
        /// </summary>
        private Dictionary<Type, List<object>> eventHandlers; //定义事件与事件处理程序字典的键值对集合

        private readonly object sync;

        //事件比较参数
        private readonly Func<object, object, bool> eventHandlerEquals = (o1, o2) =>
        {
            // Duplicates are judged by runtime class, not by instance: a second object of an
            // already registered class is ignored.
            var t1 = o1.GetType();
            var t2 = o2.GetType();

            return t1 == t2;
        };

        //构造函数
        private EventBus()
        {
            eventHandlers = new Dictionary<Type, List<object>>();
            sync = new object();
        }


        //创建总线对象方法
        public static EventBus Instance
        {
            get
            {
                return eventBus ?? (eventBus = new EventBus());
            }
        }


        /// <summary>
        /// 执行事件绑定方法
        /// </summary>
        /// <param name="eventHandlerDllName">程序集名称</param>
        public void MapEventToHandler(string eventHandlerDllName)
        {
            try
            {
                // The path is the current working directory plus a backslash and the given name,
                // so it depends on where the process was started.
                var assembly = Assembly.LoadFile(Environment.CurrentDirectory + "\\" + eventHandlerDllName);
                var types = assembly.GetTypes();

                foreach (Type t in types)
                {
                    //查询执行的入参类型是否继承于IEvent接口
                    Type interFace = t.GetInterface("IEventHandler`1");
                    if (interFace == null)
                    {
                        continue;
                    }

                    // Uses the handler's generic argument only when it implements an interface
                    // found by IEvent's simple name; otherwise the type is skipped.
                    Type interFaceType = interFace.GetGenericArguments().Where(x => x.GetInterface(typeof(IEvent).Name) != null).FirstOrDefault();
                    if (interFaceType == null)
                    {
                        continue;
                    }
                    // Needs a public parameterless constructor; any exception here or earlier ends
                    // the whole scan in the catch, and handlers added before it stay registered.
                    object eventHandler = Activator.CreateInstance(t);
                    lock (sync)
                    {
                        if (eventHandlers.ContainsKey(interFaceType))
                        {
                            List<object> handlers = eventHandlers[interFaceType];
                            if (handlers == null)
                            {
                                handlers = new List<object>();
                                handlers.Add(eventHandler);
                            }
                            else
                            {
                                // Because the check is by class, scanning the same assembly twice
                                // leaves every list unchanged.
                                if (!handlers.Exists(x => eventHandlerEquals(x, eventHandler)))
                                {
                                    handlers.Add(eventHandler);
                                }
                            }
                        }
                        else
                        {
                            eventHandlers.Add(interFaceType, new List<object> { eventHandler });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are traced, not rethrown.
                Trace.Write(ex.Message, "error");
            }

        }


        /// <summary>
        /// 订阅事件
        /// </summary>
        /// <typeparam name="TEvent">继承IEvent类的事件类</typeparam>
        /// <param name="eventHandler">执行项</param>
        public void Subscribe<TEvent>(IEventHandler<TEvent> eventHandler) where TEvent : class, IEvent
        {
            lock (sync)
            {
                Type eventType = typeof(TEvent);

                if (eventHandlers.ContainsKey(eventType))
                {
                    List<object> handlers = eventHandlers[eventType];
                    if (handlers == null)
                    {
                        handlers = new List<object>();
                        handlers.Add(eventHandler);
                    }
                    else
                    {
                        if (!handlers.Exists(x => eventHandlerEquals(x, eventHandler)))
                        {
                            handlers.Add(eventHandler);
                        }
                    }
                }
                else
                {
                    eventHandlers.Add(eventType, new List<object> { eventHandler });
                }
            }
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <typeparam name="TEvent"></typeparam>
        /// <param name="evnt"></param>
        public void Publish<TEvent>(TEvent evnt) where TEvent : class, IEvent
        {
            if (evnt == null)
            {
                throw new ArgumentNullException("evnt");
            }

            // The compile-time TEvent, not evnt.GetType(), picks the handlers: a derived event
            // published through a base-typed variable reaches base-type handlers only.
            Type eventType = typeof(TEvent);

            List<object> handlers;
            lock (sync)
            {
                if (!eventHandlers.Keys.Contains(eventType))
                {
                    return;
                }

                // The copy lets handlers call Subscribe during the loop without breaking the
                // enumeration.
                handlers = eventHandlers[eventType].ToList();
            }

            if (eventHandlers.ContainsKey(eventType) && handlers != null && handlers.Count > 0)
            {
                foreach (var item in handlers)
                {
                    var handler = item as IEventHandler<TEvent>;

                    // The attribute is checked on the concrete class without inheritance; such
                    // handlers run on a new task with evnt passed as state, and their exceptions
                    // stay in that task.
                    if (handler.GetType().IsDefined(typeof(HandlesAsynchronouslyAttribute), false))
                    {
                        Task.Factory.StartNew(o =>
                        {
                            handler.Handle((TEvent)o);
                        }, evnt);
                    }
                    else
                    {
                        // Runs on the caller's thread in list order; an exception here leaves
                        // Publish and skips the remaining handlers.
                        handler.Handle(evnt);
                    }
                }
            }
        }
    }
}
