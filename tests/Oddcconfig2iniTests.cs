/*
 * Runs the oddcconfig2ini program in process on generated settings files and checks its exit code
 * and the INI it writes. Each test gets a fresh temporary folder holding an empty Svc.exe and its
 * Svc.exe.config. The tool is expected to write Svc.ini beside them. The first test seeds that INI
 * with a key the config does not hold, then reads it back through SharpConfig. The second checks
 * that a missing argument or a missing config gives a nonzero code and no INI.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class Oddcconfig2iniTests
    {
        private static int Run(params string[] args)
        {
            // Invokes the assembly's entry point with args as its single string[] parameter; the
            // cast requires that entry point to return int, which serves as the exit code.
            return (int)Assembly.Load("oddcconfig2ini").EntryPoint.Invoke(null, new object[] { args });
        }

        private static string TempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "o2i-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ConvertsBothGroupsIntoTheIniAndKeepsOtherKeys()
        {
            string dir = TempFolder();
            string exe = Path.Combine(dir, "Svc.exe");
            // An empty file is enough; the tests only rely on the paths derived from it, the exe
            // path plus ".config" and the same name with ".ini".
            File.WriteAllText(exe, "");
            File.WriteAllText(exe + ".config", @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""Svc.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" />
    </sectionGroup>
    <sectionGroup name=""userSettings"" type=""System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""Svc.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" />
    </sectionGroup>
  </configSections>
  <applicationSettings>
    <Svc.Properties.Settings>
      <setting name=""ImageSourceFolder"" serializeAs=""String""><value>/data/in</value></setting>
      <setting name=""Prefix"" serializeAs=""String""><value /></setting>
      <setting name=""OCRLanguages"" serializeAs=""Xml"">
        <value>
          <ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
            <string>Hungarian</string>
            <string>English</string>
          </ArrayOfString>
        </value>
      </setting>
    </Svc.Properties.Settings>
  </applicationSettings>
  <userSettings>
    <Svc.Properties.Settings>
      <setting name=""LastUsedFolder"" serializeAs=""String""><value>/data/last</value></setting>
    </Svc.Properties.Settings>
  </userSettings>
</configuration>");
            string ini = Path.Combine(dir, "Svc.ini");
            // A pre-existing key that the config lacks; its survival after the run shows the INI
            // is merged into, not replaced.
            File.WriteAllText(ini, "[applicationSettings]\nKeptKey = kept\n");

            Assert.Equal(0, Run(exe));

            SharpConfig.Configuration cfg = SharpConfig.Configuration.LoadFromFile(ini);
            Assert.Equal("/data/in", cfg["applicationSettings"]["ImageSourceFolder"].StringValue);
            Assert.Equal("", cfg["applicationSettings"]["Prefix"].StringValue);
            // The Xml-serialised ArrayOfString becomes an array value with its element order kept.
            Assert.Equal(new[] { "Hungarian", "English" }, cfg["applicationSettings"]["OCRLanguages"].StringValueArray);
            Assert.Equal("kept", cfg["applicationSettings"]["KeptKey"].StringValue);
            Assert.Equal("/data/last", cfg["userSettings"]["LastUsedFolder"].StringValue);
        }

        [Fact]
        public void FailsWithoutArgumentOrConfig()
        {
            Assert.NotEqual(0, Run());
            string dir = TempFolder();
            // A path with neither exe nor config also fails and must leave no INI behind.
            Assert.NotEqual(0, Run(Path.Combine(dir, "Missing.exe")));
            Assert.False(File.Exists(Path.Combine(dir, "Missing.ini")));
        }
    }
}
