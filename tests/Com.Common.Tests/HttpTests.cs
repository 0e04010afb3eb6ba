/*
 * Checks the two HTTP clients against TestServer, which xUnit starts once for the class on a free
 * loopback port. HttpRequest works from a static base URL and wraps replies as ResponseResult,
 * while RestFulClient takes the full URL, a method and an optional body. The server echoes back
 * the method, query and body, so each assertion can see what was sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace Com.Common.Tests
{
    public class Item
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1: /fail answers 500, /created 201, /result a ResponseResult,
    /// anything else a ServiceResult holding the method, query and body that it got.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public TestServer()
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // The serve loop runs in the background, answering one request at a time, until
            // Dispose closes the listener.
            Task.Run(Serve);
        }

        public string Url { get; }

        private async Task Serve()
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                var request = context.Request;
                // The body is read in full even for GET, so an empty body gives "".
                var body = new StreamReader(request.InputStream).ReadToEnd();
                string reply;
                switch (request.Url.AbsolutePath)
                {
                    case "/fail": context.Response.StatusCode = 500; reply = "boom"; break;
                    case "/created": context.Response.StatusCode = 201; reply = "made"; break;
                    // "/result" echoes the method and body, e.g. "POST {\"Name\":\"n\"}", inside a
                    // ResponseResult whose data is an Item named "x".
                    case "/result": reply = JsonConvert.SerializeObject(ResponseResult<Item>.success(request.HttpMethod + " " + body, new Item { Name = "x" })); break;
                    // Every other path echoes the method and query, e.g. "GET ?id=1", and sends
                    // the body back as Data.
                    default: reply = JsonConvert.SerializeObject(ServiceResult.Success(request.HttpMethod + " " + request.Url.Query, body)); break;
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it to the client.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class HttpTests : IClassFixture<TestServer>
    {
        private readonly string url;

        public HttpTests(TestServer server)
        {
            url = server.Url;
            // The base URL is static state of HttpRequest and one test points it at a closed port,
            // so it is set again before each test.
            HttpRequest.SetBaseUrl(url);
        }

        [Fact]
        public void HttpRequestGetsAndPostsResponseResults()
        {
            var got = HttpRequest.Get<Item>("/result");
            Assert.Equal(200, got.code);
            // A GET to /result sends no body, so the echo is "GET " with a trailing space.
            Assert.Equal("GET ", got.message);
            Assert.Equal("x", got.data.Name);

            var posted = HttpRequest.Post<Item>("/result", new Item { Name = "n" });
            Assert.Equal("POST {\"Name\":\"n\"}", posted.message);
            // A POST with no object also sends an empty body.
            Assert.Equal("POST ", HttpRequest.Post<Item>("/result").message);
        }

        [Fact]
        public void HttpRequestGivesAFailedStatusAs404WithTheBody()
        {
            var got = HttpRequest.Get<Item>("/fail");
            // The server answered 500, yet the test expects code 404 with the reply text as the
            // message.
            Assert.Equal(404, got.code);
            Assert.Equal("boom", got.message);
            Assert.Equal("boom", HttpRequest.Post<Item>("/fail", new Item()).message);
        }

        [Fact]
        public void HttpRequestNamesWhyARequestFailed()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The port is freed right after it is picked, so nothing listens there and the
            // connection is refused.
            HttpRequest.SetBaseUrl("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();

            var error = Assert.Throws<Exception>(() => HttpRequest.Get<Item>("/result"));
            // The exception's message must contain the socket error text for a refused connection.
            Assert.Contains(new SocketException((int)SocketError.ConnectionRefused).Message, error.Message);
        }

        [Fact]
        public async Task RestFulClientSendsEachMethodSyncAndAsync()
        {
            var get = JsonConvert.DeserializeObject<ServiceResult>(new RestFulClient(url + "/echo").HttpRequest("?id=1"));
            Assert.True(get.isSuccess);
            Assert.Equal("GET ?id=1", get.Msg);

            // PostData given as an object is sent as its JSON.
            var post = new RestFulClient(url + "/echo", RequestMethodEm.POST) { PostData = new Item { Name = "n" } }.HttpRequest<ServiceResult>("");
            Assert.Equal("POST ", post.Msg);
            Assert.Equal("{\"Name\":\"n\"}", post.Data);

            // The third constructor argument is sent as the raw body "text".
            var put = await new RestFulClient(url + "/echo", RequestMethodEm.PUT, "text").HttpRequestAsync<ServiceResult>("?v=2");
            Assert.Equal("PUT ?v=2", put.Msg);
            Assert.Equal("text", put.Data);

            var delete = JsonConvert.DeserializeObject<ServiceResult>(await new RestFulClient(url + "/echo", RequestMethodEm.DELETE).HttpRequestAsync());
            Assert.Equal("DELETE ", delete.Msg);
            // A DELETE with PostData null sends no body and still gets an answer.
            Assert.Equal("DELETE ", new RestFulClient(url + "/echo", RequestMethodEm.DELETE) { PostData = null }.HttpRequest<ServiceResult>("").Msg);
        }

        [Fact]
        public async Task RestFulClientThrowsOnAStatusOtherThanOk()
        {
            // Status 201 is not 200, so both the sync and the async path throw
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => new RestFulClient(url + "/created").HttpRequest());
            await Assert.ThrowsAsync<ApplicationException>(() => new RestFulClient(url + "/created", RequestMethodEm.POST, "x").HttpRequestAsync());
            // A 500 is expected to surface as WebException, not as ApplicationException.
            Assert.Throws<WebException>(() => new RestFulClient(url + "/fail").HttpRequest());
        }
    }
}
