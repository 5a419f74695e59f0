// Stand-in for WMI (System.Management), part of Windows; Mono's copy throws from Get(). It
// answers "SELECT * FROM Win32_OperatingSystem" with one operating system whose ProductType is 1,
// a workstation: the programs here run as on a desktop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> values)
        {
            properties = values;
        }

        public object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            items = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            if (query.Trim().EndsWith("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                found.Add(new ManagementObject(new Dictionary<string, object> { { "ProductType", 1u } }));
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }
}
