/*
 * Round-trips marked entities through XML files with XmlHelper. XmlFiled properties map to child
 * elements of each entity element, XmlObjFiled fills one object from its element, and XmlListFiled
 * fills a list from repeated elements. CreateXml writes a whole file, optionally with only the
 * named properties, and UpdateXml rewrites chosen properties of the entity with a given ID.
 * GetXmlInfos reads every entity back, and GetXmlBusInfos follows an index file to several data
 * files. Files sit in the temp folder under fixed names and are overwritten on each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Com.Common.Tests
{
    public class Station
    {
        [XmlFiled]
        public string ID { get; set; }

        [XmlFiled]
        public string Name { get; set; }

        [XmlFiled]
        public int Port { get; set; }

        [XmlFiled]
        public Guid Key { get; set; }

        [XmlFiled]
        public int? Slot { get; set; }

        [XmlObjFiled]
        public Line Line { get; set; }

        [XmlListFiled]
        public List<Sensor> Sensors { get; set; }
    }

    public class Line
    {
        [XmlFiled]
        public string Code { get; set; }
    }

    public class Sensor
    {
        [XmlFiled]
        public string Tag { get; set; }
    }

    public class XmlHelperTests
    {
        private static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "comcommon-" + name);
        }

        [Fact]
        public void EntitiesAreSavedUpdatedByIdAndReadBack()
        {
            var file = TempFile("stations.xml");
            var key = Guid.NewGuid();
            var stations = new List<Station> { new Station { ID = "1", Name = "A", Port = 80, Key = key }, new Station { ID = "2", Port = 81 } };

            XmlHelper.CreateXml(file, "Stations", "Station", stations);
            // Only Name changes for station 2, so its Port stays 81 and the 90 is ignored.
            XmlHelper.UpdateXml(file, "Station", new Station { Name = "B2", Port = 90 }, "2", "Name");
            var read = XmlHelper.GetXmlInfos<Station>(file);

            Assert.Equal(new[] { "1:A:80", "2:B2:81" }, read.Select(x => x.ID + ":" + x.Name + ":" + x.Port));
            Assert.Equal(key, read[0].Key);

            XmlHelper.UpdateXml(file, "Station", new Station(), "2", "Name");
            // A null Name is stored as empty and reads back as an empty string, not null.
            Assert.Equal("", XmlHelper.GetXmlInfos<Station>(file)[1].Name);

            XmlHelper.CreateXml(file, "Stations", "Station", stations, "ID", "Name");
            // Port was not written, so it reads back as int's default of 0.
            Assert.Equal(0, XmlHelper.GetXmlInfos<Station>(file)[0].Port);

            XmlHelper.CreateXml(file, "Stations", "Station", new List<Station> { new Station { ID = "3", Slot = 4 }, new Station { ID = "4" } }, "ID", "Slot");
            // The second station has no Slot, so it reads back as null, not 0.
            Assert.Equal(new int?[] { 4, null }, XmlHelper.GetXmlInfos<Station>(file).Select(x => x.Slot));
        }

        [Fact]
        public void ObjectAndListPropertiesAreFilledFromTheirElements()
        {
            var file = TempFile("station-parts.xml");
            // Here Line sits beside Station under the root rather than inside it, yet it still
            // fills the station's Line.
            File.WriteAllText(file, "<Stations><Station><ID>1</ID><Sensors><Sensor><Tag>t1</Tag></Sensor><Sensor><Tag>t2</Tag></Sensor></Sensors></Station>"
                + "<Line><Code>L1</Code></Line></Stations>");

            var station = XmlHelper.GetXmlInfos<Station>(file).Single();

            Assert.Equal("L1", station.Line.Code);
            Assert.Equal(new[] { "t1", "t2" }, station.Sensors.Select(x => x.Tag));

            // With a Line inside each Station, each station gets its own.
            File.WriteAllText(file, "<Stations><Station><ID>1</ID><Line><Code>L1</Code></Line></Station><Station><ID>2</ID><Line><Code>L2</Code></Line></Station></Stations>");
            Assert.Equal(new[] { "L1", "L2" }, XmlHelper.GetXmlInfos<Station>(file).Select(x => x.Line.Code));
        }

        [Fact]
        public void BusIndexGathersEntitiesFromTheFilesItNames()
        {
            var first = TempFile("bus-1.xml");
            var second = TempFile("bus-2.xml");
            var index = TempFile("bus-index.xml");
            XmlHelper.CreateXml(first, "Stations", "Station", new List<Station> { new Station { ID = "1", Name = "A" } });
            XmlHelper.CreateXml(second, "Stations", "Station", new List<Station> { new Station { ID = "2", Name = "B" } });
            var type = typeof(Station).AssemblyQualifiedName;
            // Each index entry names a data file and the assembly-qualified type of what it holds,
            // and the results join in index order.
            XmlHelper.CreateXml(index, "Bus", "ConfigBusInfo", new List<ConfigBusInfo>
            {
                new ConfigBusInfo { FilePath = first, EntityType = type },
                new ConfigBusInfo { FilePath = second, EntityType = type }
            });

            Assert.Equal(new[] { "A", "B" }, XmlHelper.GetXmlBusInfos<Station>(index).Select(x => x.Name));
        }
    }
}
