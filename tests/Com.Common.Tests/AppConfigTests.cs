/*
 * Checks two readers of the application's settings file: a key/value getter and setter, and a
 * container that picks its component XML file by the run mode named in those settings. Each test
 * first writes "<exe name>.config" into the working folder through WriteExeConfig, so the helpers
 * see only the appSettings that test wrote.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Com.Common.Tests
{
    public interface IGreeter
    {
        string Greet();
    }

    public class Greeter : IGreeter
    {
        public string Greet() => "hello";
    }

    public class LoudGreeter : IGreeter
    {
        public string Greet() => "HELLO";
    }

    /// <summary>
    /// AppConfigHelper and AutofacHelper read "&lt;exe name&gt;.config" in the working folder.
    /// </summary>
    public class AppConfigTests
    {
        /// <summary>
        /// Overwrites the whole file on each call, so a test sees only the keys it passes in;
        /// settings is raw XML placed inside appSettings, e.g. &lt;add key="line" value=" L1 "
        /// /&gt;.
        /// </summary>
        private static void WriteExeConfig(string settings)
        {
            // under dotnet test the exe is the test host: its own config lies elsewhere
            var file = Path.Combine(Environment.CurrentDirectory, Path.GetFileName(Application.ExecutablePath) + ".config");
            File.WriteAllText(file, "<configuration><appSettings>" + settings + "</appSettings></configuration>");
        }

        [Fact]
        public void SettingsAreReadAndWritten()
        {
            // The value has spaces on both sides; the next assertion expects them trimmed to "L1".
            WriteExeConfig("<add key=\"line\" value=\" L1 \" />");

            Assert.Equal("L1", AppConfigHelper.GetValueByKey("line"));
            // An absent key reads as null, not as an empty string.
            Assert.Null(AppConfigHelper.GetValueByKey("missing"));
            Assert.True(AppConfigHelper.SetValueByKey("line", "L2"));
            Assert.Equal("L2", AppConfigHelper.GetValueByKey("line"));
            // Setting an absent key fails, and the next line shows it is not added either.
            Assert.False(AppConfigHelper.SetValueByKey("missing", "x"));
            Assert.Null(AppConfigHelper.GetValueByKey("missing"));

            // The relative name resolves against the working folder, where WriteExeConfig put the
            // file; once it is gone, even an existing key can no longer be set.
            File.Delete(Path.GetFileName(Application.ExecutablePath) + ".config");
            Assert.False(AppConfigHelper.SetValueByKey("line", "L3"));
        }

        [Fact]
        public void ComponentsComeFromTheFileThatTheRunModelNames()
        {
            // The test file maps IGreeter to Greeter plus a LoudGreeter keyed "loud", while the
            // other file maps plain IGreeter to LoudGreeter, so the greeting shows which file was
            // loaded.
            var test = Path.Combine(Path.GetTempPath(), "comcommon-autofac-test.xml");
            var other = Path.Combine(Path.GetTempPath(), "comcommon-autofac.xml");
            // Type names carry the assembly name, e.g. "Com.Common.Tests.Greeter, <assembly>",
            // because Type.GetType resolves a bare name only in the calling assembly and the core
            // library.
            var asm = ", " + typeof(Greeter).Assembly.GetName().Name;
            File.WriteAllText(test, "<autofac><components name=\"0\"><type>Com.Common.Tests.Greeter" + asm + "</type>"
                + "<services name=\"0\" type=\"Com.Common.Tests.IGreeter" + asm + "\" /></components>"
                + "<components name=\"1\"><type>Com.Common.Tests.LoudGreeter" + asm + "</type>"
                + "<services name=\"0\" type=\"Com.Common.Tests.IGreeter" + asm + "\" key=\"loud\" /></components></autofac>");
            File.WriteAllText(other, "<autofac><components name=\"0\"><type>Com.Common.Tests.LoudGreeter" + asm + "</type>"
                + "<services name=\"0\" type=\"Com.Common.Tests.IGreeter" + asm + "\" /></components></autofac>");
            // With the run mode "测试", the first two assertions expect components from the
            // autoafctestconfig file and not from autoafcconfig.
            WriteExeConfig("<add key=\"sysrunmodel\" value=\"测试\" /><add key=\"autoafctestconfig\" value=\"" + test + "\" />"
                + "<add key=\"autoafcconfig\" value=\"" + other + "\" />");

            Assert.Equal("hello", AutofacHelper.Create<IGreeter>().Greet());
            // The key "loud" picks the keyed registration from the same file, which is
            // LoudGreeter.
            Assert.Equal("HELLO", AutofacHelper.Create<IGreeter>("loud").Greet());

            // After registering the other file by path, an unkeyed IGreeter resolves to that
            // file's LoudGreeter.
            AutofacHelper.Register(other);
            Assert.Equal("HELLO", AutofacHelper.Create<IGreeter>().Greet());
        }
    }
}
