namespace Com.Common
{
    /// <summary>
    /// 服务操作统一 返回结果
    /// </summary> 
    public class ServiceResult
    {
        /// <summary>
        /// 操作状态Code
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 操作状态消息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool isSuccess { get { return this.Code == 200; } }

        /// <summary>
        /// 操作成功返回
        /// </summary>
        /// <returns></returns>
        public static ServiceResult Success()
        {
            // isSuccess depends only on Code, so every success factory sets 200.
            return new ServiceResult() { Code = 200, Msg = "success" };
        }

        /// <summary>
        /// 操作成功返回
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static ServiceResult Success(string msg)
        {
            return new ServiceResult() { Code = 200, Msg = msg };
        }

        /// <summary>
        /// The only factory that sets Data. All the others leave it null.
        /// </summary>
        public static ServiceResult Success(string msg, object data)
        {
            return new ServiceResult() { Code = 200, Msg = msg, Data = data };
        }

        /// <summary>
        /// 操作失败
        /// </summary>
        /// <returns></returns>
        public static ServiceResult Fail()
        {
            // Every failure uses 404 whatever the cause, so callers read Msg to tell failures
            // apart.
            return new ServiceResult() { Code = 404, Msg = "fail" };
        }

        /// <summary>
        /// 操作失败 ，Msg 返回错误
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static ServiceResult Fail(string msg)
        {
            return new ServiceResult() { Code = 404, Msg = msg };
        }
    }
}
