/*
 * Holds one process-wide Autofac container built from an XML configuration file and resolves
 * services from it. Either Create overload builds the container on first use. It reads sysrunmodel
 * from the app config, picks the appSettings key that supplies the container's XML path, then
 * calls Register. Calling Register directly replaces the container, so later resolutions use the
 * new registrations.
 */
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
        private static IContainer _container ;

        /// <summary>
        /// 注册xml文件
        /// </summary>
        /// <param name="configFilePath">xml文件路径</param>
        public static void Register(string configFilePath)
        {
            var configBuilder = new ConfigurationBuilder();
            // Microsoft.Extensions.Configuration reads the XML file, and Autofac's
            // ConfigurationModule turns it into registrations. A missing or unreadable file makes
            // Build throw here.
            configBuilder.AddXmlFile(configFilePath);

            var module = new ConfigurationModule(configBuilder.Build());
            var builder = new ContainerBuilder();

            builder.RegisterModule(module);
            _container = builder.Build();
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <returns></returns>
        public static TService Create<TService>()
        {
            if(_container==null)
            {
                var runModel = AppConfigHelper.GetValueByKey("sysrunmodel");
                string configFilePath = string.Empty;
                // "测试" selects autoafctestconfig and "开发" selects autoafcdevconfig. Any other
                // value falls through to autoafcconfig, including null when sysrunmodel is absent.
                if(runModel== "测试")
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafctestconfig");
                }
                else if (runModel == "开发")
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafcdevconfig");
                }
                else
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafcconfig");
                }
                Register(configFilePath);

            }
            return _container.Resolve<TService>();
        }

        /// <summary>
        /// 创建指定名称实例
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <returns></returns>
        public static TService Create<TService>(string serviceName)
        {
            if (_container == null)
            {
                var runModel = AppConfigHelper.GetValueByKey("sysrunmodel");
                string configFilePath = string.Empty;
                if (runModel == "测试")
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafctestconfig");
                }
                else if (runModel == "开发")
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafcdevconfig");
                }
                else
                {
                    configFilePath = AppConfigHelper.GetValueByKey("autoafcconfig");
                }
                Register(configFilePath);

            }
            // Resolves the registration keyed by serviceName. Autofac throws if no service of that
            // type is registered under the key.
            return _container.ResolveKeyed<TService>(serviceName);
        }
    }
}
