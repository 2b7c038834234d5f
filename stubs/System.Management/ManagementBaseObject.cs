// Stand-in for System.Management's ManagementBaseObject and ManagementPath (WMI works only on Windows): a WMI object as the class it belongs to and its properties.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementBaseObject(string className, Dictionary<string, object> properties)
        {
            ClassPath = new ManagementPath(className);
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public ManagementPath ClassPath { get; }

        /// <summary>
        /// The property's value; as in WMI, an unknown property name throws.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                if (!_properties.TryGetValue(propertyName, out var value))
                {
                    throw new ManagementException($"Not found: property '{propertyName}' of {ClassPath.ClassName}");
                }

                return value;
            }
        }
    }

    public class ManagementPath
    {
        internal ManagementPath(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    public class ManagementException : Exception
    {
        internal ManagementException(string message) : base(message)
        {
        }
    }
}
