/*
 * Checks that the event bus delivers a published event to handlers subscribed as instances,
 * running plain handlers on the publishing thread and handlers marked HandlesAsynchronously on
 * another thread, and that it can load handlers from a DLL in the working folder. Ping and Pong
 * carry the fields that handlers write, so the tests can see which handler ran and on which
 * thread.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace Com.Common.Tests
{
    public class Ping : IEvent
    {
        public string Text { get; set; }

        public int HandledOn { get; set; }
    }

    public class Pong : IEvent
    {
        public bool Handled { get; set; }
    }

    public class PingHandler : IEventHandler<Ping>
    {
        public void Handle(Ping evt)
        {
            // Two PingHandlers are subscribed, yet the test expects a single " handled" suffix, so
            // the bus must run this handler only once per publish.
            evt.Text += " handled";
            evt.HandledOn = Thread.CurrentThread.ManagedThreadId;
        }
    }

    [HandlesAsynchronously]
    public class AsyncPingHandler : IEventHandler<Ping>
    {
        /// <summary>
        /// Static so that the test, which keeps no reference to the subscribed instance, can wait
        /// for it and read its thread.
        /// </summary>
        public static readonly ManualResetEventSlim Done = new ManualResetEventSlim();

        public static int HandledOn;

        public void Handle(Ping evt)
        {
            HandledOn = Thread.CurrentThread.ManagedThreadId;
            Done.Set();
        }
    }

    public class EventBusTests
    {
        [Fact]
        public void PublishReachesSubscribedHandlers()
        {
            EventBus.Instance.Subscribe(new PingHandler());
            EventBus.Instance.Subscribe(new PingHandler());
            EventBus.Instance.Subscribe(new AsyncPingHandler());

            var ping = new Ping { Text = "ping" };
            EventBus.Instance.Publish(ping);

            Assert.Equal("ping handled", ping.Text);
            // The synchronous handler has finished before Publish returns, and it ran on this
            // thread.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, ping.HandledOn);
            Assert.True(AsyncPingHandler.Done.Wait(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, AsyncPingHandler.HandledOn);
        }

        [Fact]
        public void HandlersAreLoadedFromADllInTheWorkingFolder()
        {
            // the handlers' dll, built here so that it is another assembly than the one holding Pong
            var dll = Path.Combine(System.Environment.CurrentDirectory, "PongHandlers.dll");
            // The DLL references the assemblies holding IEvent and Pong, so its handler can name
            // both types.
            var options = new CompilerParameters(new[] { typeof(IEvent).Assembly.Location, typeof(Pong).Assembly.Location }, dll);
            var built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "public class PongHandler : Com.Common.IEventHandler<Com.Common.Tests.Pong> { public void Handle(Com.Common.Tests.Pong e) { e.Handled = true; } }");
            Assert.Empty(built.Errors);

            // Loaded by file name, relative to the working folder where it was just built.
            EventBus.Instance.MapEventToHandler("PongHandlers.dll");
            var pong = new Pong();
            EventBus.Instance.Publish(pong);

            Assert.True(pong.Handled);
        }
    }
}
