/*
 * Makes blocking JSON GET and POST calls against a base URL kept in a static field that every
 * caller in the process shares, and deserialises a successful body as ResponseResult<T>. A
 * non-success status comes back as a ResponseResult with code 404 and the response body as its
 * message, whatever the actual status was. Transport failures are unwrapped by GetResponseMessage
 * and rethrown with the full URL.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
namespace Com.Common
{
    public static class HttpRequest
    {
        /// <summary>
        /// Default base used until SetBaseUrl replaces it; a change affects every later call from
        /// any thread.
        /// </summary>
        private static string _baseUrl= "http://localhost:500";


        public static void SetBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        public static ResponseResult<T> Get<T>(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    url = getRealUrl(url);
                    var httpTask = client.GetAsync(url);
                    HttpResponseMessage response = GetResponseMessage(httpTask);
                    string res = httpTask.Result.Content.ReadAsStringAsync().Result;
                    if (response.IsSuccessStatusCode == false)
                    {
                        return new ResponseResult<T>
                        {
                            code = 404,
                            message = res
                        };
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject< ResponseResult <T>>(res);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("执行[{0}]GET请求时发生异常，{1}", url, ex.Message));
            }
        }

        public static ResponseResult<T> Post<T>(string url, object data=null)
        {
            try
            {
                // A null data argument sends an empty body that is still labelled
                // application/json.
                string jsonValue = "";
                if (data != null)
                {
                    jsonValue = JsonConvert.SerializeObject(data);
                }
                
                using (HttpClient client = new HttpClient())
                {
                    url = getRealUrl(url);
                    HttpContent content = new StringContent(jsonValue, Encoding.UTF8, "application/json");
                    var httpTask = client.PostAsync(url, content);
                    HttpResponseMessage response = GetResponseMessage(httpTask);
                    string res = httpTask.Result.Content.ReadAsStringAsync().Result;
                    if (response.IsSuccessStatusCode == false)
                    {
                        return new ResponseResult<T>
                        {
                            code = 404,
                            message = res
                        };
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject<ResponseResult<T>>(res);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("执行[{0}]POST请求时发生异常，{1}", url, ex.Message));
            }
        }

        private static HttpResponseMessage GetResponseMessage(Task<HttpResponseMessage> task)
        {
            try
            {
                // Result blocks the calling thread and wraps failures in an AggregateException.
                // The new message joins the first inner exception's message with the innermost
                // exception's message.
                return task.Result;
            }
            catch (Exception ex)
            {
                Exception checkedException = ex.GetBaseException();
                throw new Exception(ex.InnerException.Message + "," + checkedException.Message);
            }
        }


        private static string getRealUrl(string url)
        {
            // Joins the base and url with no separator handling, so exactly one of them must
            // supply the slash between host and path.
            return string.Format("{0}{1}", _baseUrl, url);  
        }
    }

}
