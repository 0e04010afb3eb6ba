/*
 * Runs the Com.Common helpers once, in sequence. First it sends Trace output into log4net's
 * console logging. It then prints the SQL that GetAddSql builds for a Device, and writes two
 * Devices to an XML file in the temp folder and reads them back. Last, it publishes a
 * DeviceStarted event to a subscribed handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Com.Common;
using log4net;
using log4net.Config;

namespace Com.Common.Example
{
    /// <summary>
    /// Both properties are tagged DbFiled and XmlFiled, and this type is what Main hands to
    /// GetAddSql, CreateXml and GetXmlInfos.
    /// </summary>
    public class Device
    {
        [DbFiled]
        [XmlFiled]
        public string ID { get; set; }

        [DbFiled]
        [XmlFiled]
        public string Name { get; set; }
    }

    public class DeviceStarted : IEvent
    {
        public string DeviceName { get; set; }
    }

    public class DeviceStartedHandler : IEventHandler<DeviceStarted>
    {
        public void Handle(DeviceStarted evt)
        {
            Console.WriteLine("Handled event: {0} started", evt.DeviceName);
        }
    }

    public class Program
    {
        public static void Main()
        {
            // log4net prints to the console; Trace hands LogHelper's messages on to it
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(TraceListenerEx).Assembly));
            // The listener is added before the first LogHelper call, so that message already
            // reaches log4net.
            Trace.Listeners.Add(new TraceListenerEx());
            LogHelper.Info("Com.Common example started");

            var device = new Device { ID = "1", Name = "Press O'Brien" };
            Console.WriteLine("SQL: " + SqlFilterHelper.GetAddSql(device));

            var file = Path.Combine(Path.GetTempPath(), "com-common-example-devices.xml");
            XmlHelper.CreateXml(file, "Devices", "Device", new List<Device> { device, new Device { ID = "2", Name = "Lathe" } });
            // GetXmlInfos<Device> reads the same temp file that CreateXml has just written.
            foreach (var read in XmlHelper.GetXmlInfos<Device>(file))
            {
                Console.WriteLine("XML: {0} {1}", read.ID, read.Name);
            }

            // The handler is subscribed before Publish, so the DeviceStarted event has a handler
            // to reach.
            EventBus.Instance.Subscribe(new DeviceStartedHandler());
            EventBus.Instance.Publish(new DeviceStarted { DeviceName = "Lathe" });
        }
    }
}
