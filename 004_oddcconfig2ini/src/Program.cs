/*
 * Reads an executable's .exe.config and copies its applicationSettings and userSettings groups
 * into an .ini file beside the executable. Main calls oddcConvert once per group and stops at the
 * first failure, and the .ini path comes back through a ref parameter. Each call loads the
 * existing .ini first, so the second pass adds to what the first saved. Settings become keys in an
 * .ini section named after the group.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using SharpConfig;
using System.Linq;

namespace oddcconfig2ini
{
    class Program
    {
        static int Main(string[] args)
        {
            int ostat = 0;
            string pathini = "";
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: oddcconfig2ini.exe <pathtoexefile>");
                Console.WriteLine("Specify the path to the exe file of Cymemex application");
                Console.WriteLine("This utility produces .ini file from .exe.config file");
                ostat = -1;
            }
            if (ostat == 0)
            {
                // applicationSettings runs first; userSettings then reloads the file it saved, so
                // both groups end up in one .ini.
                ostat = oddcConvert(args[0], "applicationSettings", ref pathini);
                if (ostat == 0)
                {
                    ostat = oddcConvert(args[0], "userSettings", ref pathini);
                }
                // The message depends only on a file existing at that path, which could be one
                // left from an earlier run.
                if ((ostat == 0) && (File.Exists(pathini)))
                {
                    Console.WriteLine("The config has been saved to {0}", pathini);
                }
            }
            // A script can tell a failure by the exit code: the usage message and a failed
            // conversion or save give a non-zero one.
            return ostat;
        }

        private static int oddcConvert(string ekzepath, string szekcio, ref string inipth)
        {
            int ostat = 0;
            System.Configuration.Configuration execonfig = null;
            SharpConfig.Configuration shconfig = null;
            string ifpath = "";
            try
            {
                // OpenExeConfiguration takes the executable's own path and reads the matching
                // .exe.config next to it.
                execonfig = ConfigurationManager.OpenExeConfiguration(ekzepath);
            }
            catch (Exception e){
                Console.WriteLine(e.Message);
                ostat = -1;
            }
            if (ostat == 0)
            {
                // For example, C:\app\Foo.exe gives C:\app\Foo.ini.
                ifpath = Path.Combine(Path.GetDirectoryName(ekzepath), 
                    Path.GetFileNameWithoutExtension(ekzepath) + ".ini");
                inipth = ifpath;
                // A missing or unreadable .ini is not an error: conversion starts from an empty
                // configuration, while a loaded file keeps any keys not overwritten below.
                try
                {
                    shconfig = SharpConfig.Configuration.LoadFromFile(ifpath);
                }
                catch (Exception) {
                    shconfig = null;
                }
                if (shconfig == null)
                {
                    shconfig = new SharpConfig.Configuration();
                }
                ConfigurationSectionGroup applSettings = execonfig.GetSectionGroup(szekcio);
                if (applSettings != null)
                {
                    for (int i = 0; i < applSettings.Sections.Count; i++)
                    {
                        // Settings from every section in the group merge into one .ini section, so
                        // a name repeated across sections keeps the last value written.
                        var applicationSection =
                 (ClientSettingsSection)applSettings.Sections[i];
                        foreach (SettingElement elem in applicationSection.Settings)
                        {
                            // Settings serialized any other way are skipped.
                            if (elem.SerializeAs == SettingsSerializeAs.Xml)
                            {
                                // ValueXml is the <value> element; each child of the list inside it
                                // (<ArrayOfString>) becomes one array entry.
                                List<string> values = XDocument.Parse(elem.Value.ValueXml
                                    .InnerXml).Root.Elements()
                                    .Select(element => element.Value).ToList();
                                shconfig[szekcio][elem.Name].StringValueArray =
                                    values.ToArray();
                            }
                            else
                            if (elem.SerializeAs == SettingsSerializeAs.String)
                            {
                                shconfig[szekcio][elem.Name].StringValue =
                                    elem.Value.ValueXml.InnerText;
                            }
                        }

                        // Count() counts .ini sections, loaded ones included. The file is saved
                        // after each settings section, and a failed save sets -1 without stopping
                        // the loop.
                        if (shconfig.Count() > 0) {
                            try
                            {
                                shconfig.SaveToFile(ifpath);
                            }
                            catch (Exception e) {
                                Console.WriteLine(e.Message );
                                ostat = -1;
                            }
                        }
                    }

                }

            }

            return ostat;

        }
    }
}
