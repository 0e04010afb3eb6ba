/*
 * Wraps a response in a code, a message and an optional data payload, built through static
 * factories. Every success overload sets code 200 and every fail overload sets code 404. The
 * overloads without a message use "success" or "error", and none of them sets type.
 */
namespace Com.Common
{
    /// <summary>
    /// 返回结果
    /// </summary>
    public class ResponseResult<T>
    {
        /// <summary>
        /// 响应类型
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T data;


        #region 成功
        public static ResponseResult<T> success()
        {
            return new ResponseResult<T>()
            {
                code = 200,
                message = "success"
            };
        }

        public static ResponseResult<T> success(string msg)
        {
            return new ResponseResult<T>()
            {
                code = 200,
                message = msg
            };
        }

        /// <summary>
        /// When T is string, a call with one string argument resolves to success(string msg), so
        /// the text becomes the message rather than data.
        /// </summary>
        public static ResponseResult<T> success(T data)
        {
            return new ResponseResult<T>()
            {
                code = 200,
                message = "success",
                data = data
            };
        }

        public static ResponseResult<T> success(string msg, T data)
        {
            return new ResponseResult<T>()
            {
                code = 200,
                message = msg,
                data = data
            };
        }
        #endregion

        #region 失败
        public static ResponseResult<T> fail()
        {
            return new ResponseResult<T>()
            {
                code = 404,
                message = "error"
            };
        }

        public static ResponseResult<T> fail(string msg)
        {
            return new ResponseResult<T>()
            {
                code = 404,
                message = msg
            };
        }

        /// <summary>
        /// The same applies here: with T as string, fail("x") picks fail(string msg) and leaves
        /// data unset.
        /// </summary>
        public static ResponseResult<T> fail(T data)
        {
            return new ResponseResult<T>()
            {
                code = 404,
                message = "error",
                data = data
            };
        }

        public static ResponseResult<T> fail(string msg, T data)
        {
            return new ResponseResult<T>()
            {
                code = 404,
                message = msg,
                data = data
            };
        }
        #endregion
    }
}
