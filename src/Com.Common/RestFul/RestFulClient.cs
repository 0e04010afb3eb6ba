/*
 * Wraps HttpWebRequest to call a service: the instance holds endpoint, verb, content type, body
 * and timeout, and each request appends a parameter string to the endpoint. Non-GET calls with a
 * body send it as UTF-8, either as the given string or as JSON from Json.NET. The response body
 * comes back as a string, and the generic overloads deserialize it into T. The synchronous and
 * asynchronous paths build their requests separately, so a change to one usually has to be
 * repeated in the other.
 */
namespace Com.Common
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    public class RestFulClient
    {
        /// <summary>
        /// Request timeout in milliseconds; 20000 is 20 seconds.
        /// </summary>
        private int timeOut = 20000;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestFulClient" /> class.
        /// </summary>
        public RestFulClient()
        {
            // Defaults shared by all constructors: GET, JSON content type and an empty body
            // string, which a GET never sends anyway.
            this.EndPoint = "";
            this.Method = RequestMethodEm.GET;
            this.ContentType = "application/json";
            this.PostData = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestFulClient"/> class.
        /// </summary>
        /// <param name="endpoint">endpoint</param>
        public RestFulClient(string endpoint)
        {
            this.EndPoint = endpoint;
            this.Method = RequestMethodEm.GET;
            ContentType = "application/json";
            this.PostData = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestFulClient"/> class.
        /// </summary>
        /// <param name="endpoint">endpoint</param>
        /// <param name="method">method</param>
        public RestFulClient(string endpoint, RequestMethodEm method)
        {
            this.EndPoint = endpoint;
            this.Method = method;
            this.ContentType = "application/json";
            this.PostData = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestFulClient"/> class.
        /// </summary>
        /// <param name="endpoint">endpoint</param>
        /// <param name="method">method</param>
        /// <param name="postData">postData</param>
        public RestFulClient(string endpoint, RequestMethodEm method, string postData)
        {
            this.EndPoint = endpoint;
            this.Method = method;
            this.ContentType = "application/json";
            this.PostData = postData;
        }


        /// <summary>
        /// Gets or sets 请求地址
        /// </summary>
        public string EndPoint { get; set; }

        /// <summary>
        /// Gets or sets 请求方式
        /// </summary>
        public RequestMethodEm Method { get; set; }

        /// <summary>
        /// Gets or sets 内容type
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets 请求传递的参数
        /// </summary>
        public object PostData { get; set; }

        /// <summary>
        /// Gets or sets 超时时间 
        /// </summary>
        public int TimeOut
        {
            get { return timeOut; }
            set { timeOut = value; }
        }

        /// <summary>
        /// 请求服务
        /// </summary>
        /// <returns>请求结果</returns>
        public string HttpRequest()
        {
            // Same as passing an empty parameter string, so the request goes to EndPoint
            // unchanged.
            return this.HttpRequest("");
        }

        /// <summary>
        /// 异步请求服务
        /// </summary>
        /// <returns>请求结果</returns>
        public async Task<string> HttpRequestAsync()
        {
            return await HttpRequestAsync("");
        }


        /// <summary>
        /// 请求服务
        /// </summary>
        /// <param name="parameters">请求参数</param>
        /// <returns>请求结果值</returns>
        public string HttpRequest(string parameters)
        {
            // Parameters are appended with no separator, e.g. an EndPoint of api/items and
            // parameters ?id=5 give api/items?id=5, so the caller supplies any ? or /.
            var request = (HttpWebRequest)WebRequest.Create(EndPoint + parameters);
            request.ServicePoint.UseNagleAlgorithm = false;   //禁止Nagle算法加速   
            request.ServicePoint.ConnectionLimit = 65500;   //HTTP连接数为65500个 
            // With write buffering off the body length must be known before the stream is opened,
            // which is why ContentLength is set from the byte count before GetRequestStream.
            request.AllowWriteStreamBuffering = false;   //禁止缓存   
            request.Proxy = null;   //定义request对象的代理服务器为空   
            // ToString gives the enum member's name, e.g. GET, which becomes the HTTP verb.
            request.Method = Method.ToString();
            request.ContentLength = 0;
            request.ContentType = ContentType;
            request.Timeout = timeOut;
            // This is a process-wide setting and affects every ServicePoint created afterwards,
            // not only this request.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;

            // A null PostData sends no body, and GET never sends one even if PostData is set.
            if (PostData != null && Method != RequestMethodEm.GET)
            {
                request.ServicePoint.Expect100Continue = false;
                string postBody = string.Empty;
                // Strings go out as they are; any other object becomes JSON, e.g. new { id = 5 }
                // becomes {"id":5}.
                if (PostData is string)
                {
                    postBody = (string)PostData;
                }
                else
                {
                    postBody = JsonConvert.SerializeObject(PostData);
                }

                // ContentLength is the UTF-8 byte count, not the character count: a body of é is
                // one character but two bytes.
                byte[] bytes = Encoding.UTF8.GetBytes(postBody);

                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            // Stays empty if the response has no body stream.
            string responseValue = string.Empty;

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // GetResponse already throws WebException for error statuses; this check also
                // turns other success codes such as 201 or 204 into an ApplicationException.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new ApplicationException(string.Format("请求数据失败. 返回的 HTTP 状态码：{0}", response.StatusCode));
                }
                var responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    using (var reader = new StreamReader(responseStream))
                    {
                        responseValue = reader.ReadToEnd();
                    }
                }
            }
            if (request != null)
            {
                request.Abort();
            }

            return responseValue;
        }

        /// <summary>
        /// 异步请求服务
        /// </summary>
        /// <param name="parameters">请求参数</param>
        /// <returns>请求结果值</returns>
        public async Task<string> HttpRequestAsync(string parameters)
        {
            // Unlike the synchronous path, this one leaves Nagle, proxy, write buffering and
            // Expect100Continue at their defaults.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EndPoint + parameters);
            request.Method = Method.ToString();
            request.ContentLength = 0;
            request.ContentType = ContentType;
            request.Timeout = timeOut;
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            if (PostData != null && Method != RequestMethodEm.GET)
            {
                string postBody = string.Empty;
                if (PostData is string)
                {
                    postBody = (string)PostData;
                }
                else
                {
                    postBody = JsonConvert.SerializeObject(PostData);
                }

                byte[] bytes = Encoding.UTF8.GetBytes(postBody);
                request.ContentLength = bytes.Length;
                // Only the response is awaited; opening and writing the request stream still block
                // the calling thread.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            string responseValue = string.Empty;
            using (var response = (HttpWebResponse)await request.GetResponseAsync())
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new ApplicationException(string.Format("请求数据失败. 返回的 HTTP 状态码：{0}", response.StatusCode));
                }

                using (Stream stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            responseValue = reader.ReadToEnd();
                        }
                    }
                }
            }

            if (request != null)
            {
                request.Abort();
            }

            return responseValue;
        }

        /// <summary>
        /// 请求服务
        /// </summary>
        /// <typeparam name="T">实际的模型</typeparam>
        /// <param name="parameters">请求参数</param>
        /// <returns>请求结果</returns>
        public T HttpRequest<T>(string parameters) where T : class, new()
        {
            // Deserializes the whole response text with Json.NET; an empty body yields null rather
            // than a new T.
            return JsonConvert.DeserializeObject<T>(this.HttpRequest(parameters));
        }

        /// <summary>
        /// 请求服务
        /// </summary>
        /// <typeparam name="T">实际的模型</typeparam>
        /// <param name="parameters">请求参数</param>
        /// <returns>请求结果</returns>
        public async Task<T> HttpRequestAsync<T>(string parameters) where T : class, new()
        {
            // Same as the synchronous overload, but awaits the asynchronous request first.
            return JsonConvert.DeserializeObject<T>(await HttpRequestAsync(parameters));
        }
    }

}
