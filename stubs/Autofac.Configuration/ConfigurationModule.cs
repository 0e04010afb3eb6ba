// Stand-in for Autofac.Configuration's ConfigurationModule (the package is not served here).
// It reads only the components that AutofacHelper's XML file lists:
// components:N:type, components:N:services:M:type and, for a keyed service, components:N:services:M:key.
using System;
using Microsoft.Extensions.Configuration;

namespace Autofac.Configuration
{
    public class ConfigurationModule : Module
    {
        private readonly IConfiguration configuration;

        public ConfigurationModule(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        protected override void Load(ContainerBuilder builder)
        {
            foreach (var component in configuration.GetSection("components").GetChildren())
            {
                var registration = builder.RegisterType(Type.GetType(component["type"], true));
                foreach (var service in component.GetSection("services").GetChildren())
                {
                    var serviceType = Type.GetType(service["type"], true);
                    if (string.IsNullOrEmpty(service["key"]))
                    {
                        registration.As(serviceType);
                    }
                    else
                    {
                        registration.Keyed(service["key"], serviceType);
                    }
                }
            }
        }
    }
}
