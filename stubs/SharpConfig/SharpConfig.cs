// Stand-in for the SharpConfig INI library, which no package registry here serves. It holds only
// the members that oddcconfig2ini and the CymemexDDCServer service call: "[section]" headers,
// "name = value" lines, arrays written "{a,b}"; whatever it writes it reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SharpConfig
{
    public class Configuration : IEnumerable<Section>
    {
        private readonly List<Section> sections = new List<Section>();

        /// <summary>
        /// The section of that name; a missing one is created.
        /// </summary>
        public Section this[string name]
        {
            get
            {
                Section section = sections.FirstOrDefault(s => s.Name == name);
                if (section == null)
                {
                    section = new Section(name);
                    sections.Add(section);
                }
                return section;
            }
        }

        /// <summary>
        /// Throws when the file is missing or cannot be read.
        /// </summary>
        public static Configuration LoadFromFile(string filename)
        {
            Configuration config = new Configuration();
            Section section = null;
            foreach (string raw in File.ReadAllLines(filename, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = config[line.Substring(1, line.Length - 2).Trim()];
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    throw new FormatException("Invalid line in " + filename + ": " + line);
                }
                if (section == null)
                {
                    section = config["General"];
                }
                section[line.Substring(0, eq).Trim()].StringValue = line.Substring(eq + 1).Trim();
            }
            return config;
        }

        public void SaveToFile(string filename)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Section section in sections)
            {
                sb.AppendLine("[" + section.Name + "]");
                foreach (Setting setting in section)
                {
                    sb.AppendLine(setting.Name + " = " + setting.StringValue);
                }
                sb.AppendLine();
            }
            File.WriteAllText(filename, sb.ToString(), new UTF8Encoding(false));
        }

        public IEnumerator<Section> GetEnumerator()
        {
            return sections.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Section : IEnumerable<Setting>
    {
        private readonly List<Setting> settings = new List<Setting>();

        public Section(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The setting of that name; a missing one is created with an empty value.
        /// </summary>
        public Setting this[string name]
        {
            get
            {
                Setting setting = settings.FirstOrDefault(s => s.Name == name);
                if (setting == null)
                {
                    setting = new Setting(name);
                    settings.Add(setting);
                }
                return setting;
            }
        }

        public IEnumerator<Setting> GetEnumerator()
        {
            return settings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Setting
    {
        public Setting(string name)
        {
            Name = name;
            StringValue = "";
        }

        public string Name { get; private set; }

        public string StringValue { get; set; }

        /// <summary>
        /// Throws on a value that is not a whole number.
        /// </summary>
        public int IntValue
        {
            get { return int.Parse(StringValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Throws on a value other than true or false.
        /// </summary>
        public bool BoolValue
        {
            get { return bool.Parse(StringValue.Trim()); }
        }

        /// <summary>
        /// "{a,b}" holds two entries; a plain non-empty value holds one, an empty one none.
        /// </summary>
        public string[] StringValueArray
        {
            get
            {
                string value = StringValue.Trim();
                if (value.StartsWith("{") && value.EndsWith("}"))
                {
                    value = value.Substring(1, value.Length - 2);
                }
                if (value.Trim().Length == 0)
                {
                    return new string[0];
                }
                return value.Split(',').Select(v => v.Trim()).ToArray();
            }
            set
            {
                StringValue = "{" + string.Join(",", value) + "}";
            }
        }
    }
}
