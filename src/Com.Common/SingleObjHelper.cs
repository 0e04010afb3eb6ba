/*
 * Caches one instance per type full name and returns that instance on later calls.
 */
namespace Com.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// 单例模式工具类
    /// </summary>
    public static class SingleObjHelper
    {
        /// <summary>
        /// 对象集合
        /// </summary>
        static Dictionary<string, object> _dic = new Dictionary<string, object>();

        /// <summary>
        /// 获取对象单例
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>单例对象</returns>
        public static T Get<T>() where T : class,new()
        {
            // A new T is built on every call, even on a cache hit where it is thrown away, so T's
            // constructor runs each time.
            var obj = new T();
            var name = obj.GetType().FullName;
            if (_dic.ContainsKey(name))
            {
                return _dic[name] as T;
            }
            _dic.Add(name, obj);
            return obj;

        }
    }
}
