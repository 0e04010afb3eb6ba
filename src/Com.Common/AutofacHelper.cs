using Autofac;
using Microsoft.Extensions.Configuration;
using Autofac.Configuration;

namespace Com.Common
{
    /// <summary>
    /// Autofac帮助类
    /// </summary>
    public class AutofacHelper
    {
        /// <summary>
        /// IoC容器
        /// </summary>
        private static IContainer _cantainer ;

        /// <summary>
        /// 注册xml文件
        /// </summary>
        /// <param name="configFilePath">xml文件路径</param>
        public static void Register(string configFilePath)
        {
            var configBuilder = new ConfigurationBuilder();
            configBuilder.AddXmlFile(configFilePath);

            var module = new ConfigurationModule(configBuilder.Build());
            var builder = new ContainerBuilder();

            builder.RegisterModule(module);
            _cantainer = builder.Build();
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <returns></returns>
        public static TService Create<TService>()
        {
            if(_cantainer==null)
            {
                var runModel = AppConfigHelper.GetValueByKey("sysrunmodel");
                string testconfigFilePath = string.Empty;
                if(runModel== "测试")
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafctestconfig");
                }
                else if (runModel == "开发")
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafcdevconfig");
                }
                else
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafcconfig");
                }
                Register(testconfigFilePath);

            }
            var service = _cantainer.Resolve<TService>();
            return service;
        }

        /// <summary>
        /// 创建指定名称实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <returns></returns>
        public static TService Create<TService>(string serviceName)
        {
            if (_cantainer == null)
            {
                var runModel = AppConfigHelper.GetValueByKey("sysrunmodel");
                string testconfigFilePath = string.Empty;
                if (runModel == "测试")
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafctestconfig");
                }
                else if (runModel == "开发")
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafcdevconfig");
                }
                else
                {
                    testconfigFilePath = AppConfigHelper.GetValueByKey("autoafcconfig");
                }
                Register(testconfigFilePath);

            }
            var service = _cantainer.ResolveKeyed<TService>(serviceName);
            return service;
        }
    }
}
